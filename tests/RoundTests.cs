using System;
using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;

// Rounds of the Game page and their result screens.
public class RoundTests {
	// A round opened the way the power-up picker opens it; seeded so its pairs are known.
	public static Game Open(int seed, string mode, string level = "1", params int[] powerUps) {
		Settings.gameMode = mode;
		Settings.level_index = level;
		Settings.level_main = ((int.Parse(level) + 7) / 8).ToString();
		if (mode == "guanka") {
			Functions.initGoals();
		}
		Settings.powerupTempList = new List<int>(powerUps);
		UnityEngine.Random.seed = seed;
		Core.instance.GoToPage(new Game());
		return (Game)Play.Page;
	}

	// A tile or block the round could have left on the board.
	public static Puzzle Put(Game g, int c, int r, int color, int w = 1, int h = 1, bool bomb = false) {
		Puzzle p = new Puzzle(Settings.colorTable[color] + ".png");
		p.data = color;
		p.posX = c;
		p.posY = r;
		p.mixWidth = w;
		p.mixHeight = h;
		p.isMixed = w > 1;
		p.isBomb = bomb;
		p.x = (c - 2.5f) * 56;
		p.y = (r - 5.5f) * 56 - 64;
		for (int x = c; x < c + w; x++) {
			for (int y = r; y < r + h; y++) {
				g.board[x, y] = p;
			}
		}
		g.AddChild(p);
		return p;
	}

	// A drag down on the board drops the pair.
	public static void Drop() {
		SceneLoader.Drag(0, 0, 0, -150);
	}

	public static void TapColumn(int c) {
		SceneLoader.Tap((c - 2.5f) * 56, -36);
	}

	static void Pick(int powerUp) {
		List<FButton> found = Play.Find<FButton>(b => b.data is int && (int)b.data == powerUp && b.sprite.element.name.StartsWith("img_bg_popup_2"));
		Play.Tap(found[0]);
	}

	static string Pair(Game g) {
		return Kind(g.pair[0]) + " " + Kind(g.pair[1]);
	}

	static string Kind(Puzzle p) {
		return p.isDiamond ? "D" : p.data + (p.isBomb ? "B" : "");
	}

	static List<string> Labels(float y) {
		return Play.Find<HLabel>(l => l.y == y).ConvertAll(l => l.text);
	}

	[Fact]
	public void ClassicRoundFromTheTutorialToItsResult() {
		Play.Start();
		Play.TapButton("icon_1.png");
		Play.TapButton("button_cha_unlock.png");
		UnityEngine.Random.seed = 3;
		Play.TapButton("button_done2_en.png");
		Game g = Assert.IsType<Game>(Play.Page);
		Assert.True(Play.Shows("Images/img_scene1"));
		for (int i = 0; i < 80 && Play.Page == g; i++) {
			Drop();
		}
		Assert.IsType<GameOverClassic>(Play.Page);
		Assert.True(g.score > 0 && g.coins > 0, "score " + g.score);
		Assert.Equal((35000 + g.coins).ToString(), Play.Coins);
		Assert.Equal(g.score.ToString(), Functions.LoadData("classicScore"));
		Assert.False(Play.Shows("e_3_en.png"));
		// The score counts up to the round's score.
		Play.Wait(0.05f);
		Assert.NotEqual(g.score.ToString(), Labels(212)[0]);
		Play.Wait(1);
		Assert.Equal(g.score.ToString(), Labels(212)[0]);
		Assert.Equal(g.coins.ToString(), Labels(164)[0]);
		// In the tutorial, back goes on to the slot machine.
		Play.TapButton("button_backtogame_en.png", 1);
		Assert.IsType<Spinner>(Play.Page);
	}

	[Fact]
	public void ClassicOpponentsMoveOnEvery20000PointsUpToTheLast() {
		Play.Start();
		Settings.classicBossIndex = 5;
		Game g = Open(2, "classic", "1", 1);
		Assert.Equal(0, Settings.classicBossIndex);
		g.score = 19900;
		Drop();
		Assert.Equal(20000, g.score);
		Assert.Equal(1, Settings.classicBossIndex);
		g.score = 990000;
		for (int i = 0; i < 80 && Play.Page == g; i++) {
			Drop();
		}
		Assert.IsType<GameOverClassic>(Play.Page);
		Assert.True(g.score > 990000);
		Assert.Equal(12, Settings.classicBossIndex);
		Assert.Equal(12, Play.Sprites("c_105.png").Count);
		Assert.False(Play.Shows("button_cha_lock.png"));
	}

	[Fact]
	public void SurvivalRoundFromTheMenuEndsWithItsCountdown() {
		Play.Start();
		PlayerPrefs.SetString("tutorial", "off");
		PlayerPrefs.SetInt("powerupTutorial", 0);
		PlayerPrefs.SetInt("roundCount", 2);
		Functions.SaveData("selectedCharacter", "1");
		Functions.SaveData("survivalScore", "99999999");
		Play.Restart();
		Play.Tap(Play.Find<FButton>(b => (b.data as string) == "survival")[0]);
		Play.Wait(0.5f);
		Play.TapButton("img_bg_popup_5_en.png");
		Pick(3);
		Pick(5);
		UnityEngine.Random.seed = 1;
		Play.TapButton("button_start_en.png", 0.1f);
		Game g = Assert.IsType<Game>(Play.Page);
		Assert.Equal("33500", Play.Coins);
		Assert.Contains("150", Labels(430));
		// Pairs spread over the board so that the countdown, not the room, ends the round.
		int seen = -1;
		float start = Time.time, t = 0;
		while (Play.Page == g && t < 200) {
			if (g.pairsDropped != seen && g.pair != null) {
				seen = g.pairsDropped;
				for (int k = 0; k < 2 && seen % 3 != 1; k++) {
					TapColumn(seen % 3 == 0 ? 0 : 5);
				}
			}
			if (t < 10) {
				Assert.Equal(1.2f, g.fallInterval, 3);
			} else if (t > 22 && t < 38) {
				Assert.Equal(1.2f / 1.05f, g.fallInterval, 3);
			}
			Play.Wait(0.25f);
			t = Time.time - start;
		}
		Assert.IsType<GameOverClassic>(Play.Page);
		Assert.Equal(0f, g.timeLeft);
		Assert.True(g.board[2, 11] == null && g.board[3, 11] == null);
		Assert.InRange(t, 149.5f, 150.5f);
		Assert.Equal((33500 + g.coins).ToString(), Play.Coins);
		Assert.Equal("99999999", Functions.LoadData("survivalScore"));
		Assert.Single(Play.Find<HLabel>(l => l.text == "99999999"));
		// The third result shows the popup; back goes to the leaderboard.
		Play.TapButton("button_ok_en.png");
		Assert.False(Play.Shows("e_3_en.png"));
		Play.TapButton("button_backtogame_en.png", 1);
		Assert.IsType<PaiHangBang>(Play.Page);
	}

	[Fact]
	public void LevelRoundFromTheMapToAWinAndThePlaneFlies() {
		Play.Start();
		PlayerPrefs.SetString("tutorial", "off");
		Functions.SaveData("selectedCharacter", "1");
		Play.Restart();
		Play.Tap(Play.Find<FButton>(b => (b.data as string) == "guanka")[0]);
		Play.Wait(0.5f);
		Play.Tap(Play.Sprites("button_stage_now.png")[0]);
		Play.Wait(1.5f);
		Play.TapButton("button_backtogame_en.png");
		// The first picker is guided through power-ups 0, 1 and 2.
		Pick(0);
		Pick(1);
		Pick(2);
		UnityEngine.Random.seed = 1;
		Play.TapButton("button_start_en.png", 0.1f);
		Game g = Assert.IsType<Game>(Play.Page);
		Assert.Equal("32600", Play.Coins);
		Assert.True(Play.Shows("Images/goal_1green"));
		Assert.Equal(new List<string> { "6" }, Labels(290));
		Assert.Equal("D 1B", Pair(g));
		for (int c = 0; c < 6; c++) {
			Put(g, c, 0, 0);
		}
		Drop();
		// The diamond takes the six greens: 7 cells, coins doubled.
		Assert.IsType<GameoverLayer>(Play.Page);
		Assert.Equal(700, g.score);
		Assert.Equal(14, g.coins);
		Assert.Equal("32614", Play.Coins);
		Assert.Equal("3", Functions.LoadData("l1stars"));
		Assert.Equal("2", Functions.LoadData("unlockedLevel"));
		Assert.True(Play.Shows("img_bg_popup_16_en.png"));
		Assert.Equal(3, Play.Sprites("img_starbig.png").Count);
		Play.Wait(1);
		Assert.Contains("700", Play.Find<HLabel>(l => true).ConvertAll(l => l.text));
		// Back on the map the plane flies to level 2 and its Start popup opens.
		Play.TapButton("button_backtogame_en.png", 0.1f);
		Assert.IsType<Map>(Play.Page);
		Play.Wait(0.5f);
		Assert.True(Play.Shows("img_flight.png"));
		Play.Wait(1.5f);
		FSprite flight = Play.Sprites("img_flight.png")[0];
		FSprite now = Play.Sprites("button_stage_now.png")[0];
		Assert.Equal(now.x, flight.x, 1);
		Assert.Equal(now.y, flight.y, 1);
		Assert.True(Play.Shows("img_bg_start.png"));
		Assert.Equal("2", Settings.level_index);
	}

	[Fact]
	public void LevelLossSpendsOneEnergy() {
		Play.Start();
		Game g = Open(1, "guanka");
		for (int i = 0; i < 80 && Play.Page == g; i++) {
			Drop();
		}
		Assert.IsType<GameoverLayer>(Play.Page);
		Assert.True(Play.Shows("img_bg_popup_17_en.png"));
		Assert.Empty(Play.Sprites("img_starbig.png"));
		Assert.Equal("4", Functions.LoadData("energy"));
		Assert.True(Functions.hasKey("energyTime"));
		Assert.Equal("1", Functions.LoadData("unlockedLevel"));
		Assert.Equal((35000 + g.coins).ToString(), Play.Coins);
		Play.TapButton("button_backtogame_en.png");
		Assert.IsType<Map>(Play.Page);
	}

	[Fact]
	public void TilesMergeIntoTheLargestBlockOfOneColor() {
		Play.Start();
		Game g = Open(5, "classic");
		Assert.Equal("1 1", Pair(g));
		Put(g, 2, 0, 1);
		Put(g, 3, 0, 1);
		Put(g, 4, 0, 1);
		Puzzle single = Put(g, 2, 1, 1);
		Puzzle other = Put(g, 0, 0, 2);
		Put(g, 1, 0, 2);
		Put(g, 0, 1, 2);
		TapColumn(5);
		Drop();
		// The reds make one 3x2 block kept in the bottom-left tile; three yellows make none.
		Puzzle block = g.board[2, 0];
		Assert.True(block.isMixed);
		Assert.Equal(3, block.mixWidth);
		Assert.Equal(2, block.mixHeight);
		Assert.Equal(2, block.posX);
		Assert.Equal(0, block.posY);
		Assert.Equal(-28f, block.x);
		Assert.Same(block, g.board[4, 1]);
		Assert.Null(single.container);
		Assert.False(other.isMixed);
		Assert.Null(g.board[1, 1]);
		Assert.Equal(0, g.score);
		// Whole blocks merge too: a red 2x2 block with two red tiles on top, two blue 2x2 blocks stacked.
		g = Open(5, "classic");
		Puzzle red = Put(g, 0, 0, 1, 2, 2);
		Put(g, 0, 2, 1);
		Put(g, 1, 2, 1);
		Puzzle blue = Put(g, 2, 0, 3, 2, 2);
		Puzzle upper = Put(g, 2, 2, 3, 2, 2);
		TapColumn(5);
		Drop();
		Assert.Equal((2, 3), (red.mixWidth, red.mixHeight));
		Assert.Same(red, g.board[1, 2]);
		Assert.Equal((2, 4), (blue.mixWidth, blue.mixHeight));
		Assert.Same(blue, g.board[3, 3]);
		Assert.Null(upper.container);
	}

	[Fact]
	public void ABombClearsItsColorAndChainsScoreByStep() {
		Play.Start();
		Game g = Open(1, "classic", "1", 0);
		Assert.Equal("0B 1", Pair(g));
		Put(g, 0, 0, 0, 2, 2);
		Put(g, 1, 2, 0);
		Put(g, 1, 3, 3, 1, 1, true);
		Put(g, 0, 2, 3);
		Drop();
		// Step 1: the green bomb, the green tile and the green block (4 cells, double): 1000;
		// step 2: the blue bomb fallen beside the blue tile, 2 cells x 2 = 400.
		Assert.Equal(2, g.chain);
		Assert.Equal(1400, g.score);
		Assert.Equal(8, g.coins);
		Assert.Contains("1400", Labels(430));
		Assert.Contains("8", Labels(385));
		for (int c = 0; c < 6; c++) {
			Assert.True(g.board[c, 0] == null || c == 3, "column " + c);
		}
		Assert.Null(g.board[0, 1]);
	}

	[Fact]
	public void ADiamondClearsTheColorItLandsOnOrOnlyItself() {
		Play.Start();
		Game g = Open(2, "classic", "1", 1);
		Assert.Equal("1 D", Pair(g));
		Drop();
		Assert.Equal(100, g.score);
		Assert.Null(g.board[3, 0]);
		Assert.NotNull(g.board[2, 0]);
		// Only every 25th pair brings one.
		Assert.False(g.pair[0].isDiamond || g.pair[1].isDiamond);
		g.pairsDropped = 23;
		Drop();
		Assert.True(g.pair[0].isDiamond || g.pair[1].isDiamond);

		g = Open(1, "classic", "1", 1);
		Assert.Equal("D 1", Pair(g));
		Put(g, 2, 0, 2);
		Put(g, 0, 0, 2);
		Put(g, 1, 0, 0);
		Put(g, 4, 0, 2, 2, 2);
		Drop();
		// The diamond, two yellow tiles and the yellow block (4 cells, double).
		Assert.Equal(1100, g.score);
		Assert.Equal(7, g.coins);
		Assert.Null(g.board[0, 0]);
		Assert.Null(g.board[5, 1]);
		Assert.NotNull(g.board[1, 0]);
		Assert.NotNull(g.board[3, 0]);
	}

	[Fact]
	public void GoalsCountTilesAndBlocksAndStarsFollowThePairs() {
		Play.Start();
		Functions.SaveData("unlockedLevel", "7");
		Functions.SaveData("l5stars", "3");
		// Level 5: six green tiles and one red block.
		Game g = Open(141, "guanka", "5", 0, 1);
		Assert.Equal("D 1B", Pair(g));
		Assert.Equal(new List<string> { "6", "1" }, Labels(290));
		Put(g, 2, 0, 0);
		Put(g, 1, 0, 0);
		Put(g, 0, 0, 0);
		Put(g, 0, 1, 0);
		Put(g, 0, 2, 0);
		Put(g, 4, 0, 1, 2, 2);
		Put(g, 4, 2, 0, 2, 2);
		Drop();
		// The green block does not count for the green tiles; the red block counts.
		Assert.Same(g, Play.Page);
		Assert.Equal(new List<string> { "1", "0" }, Labels(290));
		foreach (Puzzle p in g.board) {
			Assert.Null(p);
		}
		Assert.Equal("3 0B", Pair(g));
		Put(g, 3, 0, 0);
		g.pairsDropped = 20;
		Drop();
		Assert.IsType<GameoverLayer>(Play.Page);
		Assert.Equal(2, Play.Sprites("img_starbig.png").Count);
		Assert.Equal("3", Functions.LoadData("l5stars"));
		Assert.Equal("7", Functions.LoadData("unlockedLevel"));
	}

	[Fact]
	public void PowerUpsApplyFromTheStart() {
		Play.Start();
		// 0: bombs in the first three pairs; 2: double coins; 4: score +50%.
		Game g = Open(1, "classic", "1", 0, 2, 4);
		Assert.Equal("0B 1", Pair(g));
		Put(g, 2, 0, 0);
		Drop();
		Assert.Equal(300, g.score);
		Assert.Equal(4, g.coins);
		for (int i = 2; i <= 3; i++) {
			Assert.True(g.pair[0].isBomb || g.pair[1].isBomb, "pair " + i);
			Drop();
		}
		// 6: in survival the fall never speeds up.
		g = Open(1, "survival", "1", 6);
		Assert.Contains("120", Labels(430));
		Play.Wait(20.5f);
		Assert.Equal(0.6f, g.fallInterval, 3);
		Assert.Contains("100", Labels(430));
	}
}
