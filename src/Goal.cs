/// <summary>
/// One goal of a level: how many blocks of a color to clear, single (width 1) or merged (width 2).
/// </summary>
public class Goal {
	public int color;
	public int width;
	public int number;
}
