// Stands in for the SysFont plug-in (system-font text): SysFontText holds its settings; nothing is drawn here.
using UnityEngine;

public class SysFont {
	public enum Alignment { Left = 0, Center = 1, Right = 2 }
}

public class SysFontText : MonoBehaviour {
	public enum PivotAlignment { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public string Text = "";
	public string FontName = "";
	public int FontSize;
	public SysFont.Alignment Alignment = SysFont.Alignment.Left;
	public PivotAlignment Pivot = PivotAlignment.Center;
	public int renderQueue;
}
