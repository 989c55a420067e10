using System.Collections.Generic;

/// <summary>
/// Game-wide settings and the state carried between pages.
/// </summary>
public static class Settings {
	public static float spriteScale = 1.0f;
	public static float s_scale = 1.0f;
	public static bool is_9x16 = false;

	// "guanka" (levels), "classic" or "survival".
	public static string gameMode = "guanka";

	// Level mode: the level (1 to 100), its opponent group (8 levels each) and its place in the group.
	public static string level_index = "1";
	public static string level_main = "1";
	public static string level_sub = "1";

	// The map's stage row in the header and its scroll position.
	public static int mapStage = 1;
	public static float mapY = 0f;

	// The 13 opponents' character ids, one per 8 levels; the starting character 1 comes last.
	public static int[] vsOrder = new int[13] {2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 1};

	// Block colors in the order of Puzzle's sprites.
	public static string[] colorTable = new string[4] {"green", "red", "yellow", "blue"};

	public static int[] powerUpPrices = new int[7] {600, 800, 1000, 500, 1200, 1000, 1500};
	public static string[] powerUpTexts = new string[7] {
		"前三对方块各带一个炸弹",
		"第一对方块带一颗钻石",
		"金币加倍",
		"方块下落速度减半",
		"得分增加50%",
		"生存时间增加30秒",
		"下落速度不再加快"
	};
	public static string[] powerUpTextsEng = new string[7] {
		"The first three pairs each bring a bomb",
		"The first pair brings a diamond",
		"Double coins",
		"Pairs fall half as fast",
		"Score +50%",
		"30 more seconds",
		"The fall never speeds up"
	};

	// The power-ups picked for the next round.
	public static List<int> powerupTempList = new List<int>();
	// Classic mode: the index in vsOrder of the opponent being played.
	public static int classicBossIndex = 0;
}
