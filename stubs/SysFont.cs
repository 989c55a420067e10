// Stands in for the SysFont plug-in (system-font text): SysFontText holds its settings; nothing is drawn here.
using UnityEngine;

public class SysFont {
	public enum Alignment { Left = 0, Center = 1 }
}

public class SysFontText : MonoBehaviour {
	public enum PivotAlignment { Center = 4 }

	public string Text = "";
	public string FontName = "";
	public int FontSize;
	public SysFont.Alignment Alignment = SysFont.Alignment.Left;
	public PivotAlignment Pivot = PivotAlignment.Center;
	public int renderQueue;
}
