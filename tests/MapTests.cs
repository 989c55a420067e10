/*
 * Drives the level map and the power-up picker through the running game. Each test seeds saved
 * values with Saved.Map or Saved.Menu, which restart the app, then taps what is shown, advances
 * game time and checks the page, the static Settings, saved data and the screen. Big and Header
 * cast Play.Page to Map, so they hold only while the map is the page.
 */
using System;
using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;

public class MapTests {
	/// <summary>
	/// The cast fails on any other page. Its y is the scroll offset: 0 at the first row, and
	/// negative once the drags below move along the map.
	/// </summary>
	static Map.BigMap Big {
		get { return ((Map)Play.Page).bigmap; }
	}

	static string Header {
		get { return ((Map)Play.Page).stageNumber.text; }
	}

	/// <summary>
	/// Drags from y 300 to 300 + dy; a negative dy moves away from the first row and makes Big.y
	/// negative.
	/// </summary>
	static void DragMap(float dy) {
		SceneLoader.Drag(0, 300, 0, 300 + dy);
	}

	/// <summary>
	/// Taps the index-th shown sprite with that image, in the order Play.Find collects them; a
	/// missing sprite throws from the list index.
	/// </summary>
	static void TapLevel(string image, int index = 0) {
		Play.Tap(Play.Sprites(image)[index]);
	}

	[Fact]
	public void TapALevelFliesToItAndStartsIt() {
		Saved.Map();
		TapLevel("button_stage_now.png");
		Play.Wait(1.5f);
		Assert.True(Play.Shows("img_flight.png"));
		Assert.True(Play.Shows("nhead1n.png") && Play.Shows("nhead2n.png"), ScreenPrinter.Print());
		Assert.True(Play.Shows("Images/goal_1green"));
		Play.TapButton("button_backtogame_en.png");
		Assert.IsType<PowerUpInterface>(Play.Page);
	}

	[Fact]
	public void StartShowsTheLevelsOpponentAndGoalsAndLockedLevelsIgnoreTaps() {
		Saved.Map("unlockedLevel", "9");
		TapLevel("button_stage_lock.png");
		Play.Wait(1.5f);
		// Matching by type name, an empty list means the locked level opened no Start popup.
		Assert.Empty(Play.Find<FContainer>(c => c.GetType().Name == "Start"));
		TapLevel("button_stage_now.png");
		Play.Wait(1.5f);
		Assert.True(Play.Shows("nhead3n.png"), ScreenPrinter.Print());
		Assert.True(Play.Shows("Images/goal_1green") && Play.Shows("Images/goal_4red"));
		// Level 9 is the first level of group 2: (9 + 7) / 8 = 2 and 9 − 8 = 1, the split
		// RoundTests.Open uses for level_main.
		Assert.Equal("9", Settings.level_index);
		Assert.Equal("2", Settings.level_main);
		Assert.Equal("1", Settings.level_sub);
		Play.TapButton("img_bg_popup_7.png");
		// An older level opens at once, without the flight.
		TapLevel("button_stage_nonestar.png", 3);
		Assert.True(Play.Shows("Images/goal_1blue"), ScreenPrinter.Print());
		Assert.Equal("4", Settings.level_index);
	}

	[Fact]
	public void StartPopupHoldsTheMapUntilClosed() {
		Saved.Map();
		TapLevel("button_stage_now.png");
		Play.Wait(1.5f);
		// While the popup is up, buttons are untouchable and a drag leaves the offset at 0; after
		// closing, the same drag scrolls.
		Assert.False(Futile.buttonsTouchable);
		DragMap(-300);
		Assert.Equal(0f, Big.y);
		Play.TapButton("img_bg_popup_7.png");
		Assert.True(Futile.buttonsTouchable);
		DragMap(-300);
		Assert.True(Big.y < 0);
	}

	[Fact]
	public void DragScrollsWithInertiaAndSpringsBackAtBothEnds() {
		Saved.Map();
		DragMap(-600);
		// The offset at release; three seconds later inertia must have carried it more than 500
		// further.
		float released = Big.y;
		Assert.True(released < -500);
		Play.Wait(3);
		Assert.True(Big.y < released - 500, "no inertia: " + Big.y);
		Assert.NotEqual("1", Header);
		Assert.Equal(Header, Settings.mapStage.ToString());
		// Three drags back reach the top, where the map settles at exactly 0 and the header reads
		// 1.
		for (int i = 0; i < 3; i++) {
			DragMap(600);
			Play.Wait(3);
		}
		Assert.Equal(0f, Big.y);
		Assert.Equal("1", Header);
		// Eight long drags reach the far end; end is the offset it settles at there.
		for (int i = 0; i < 8; i++) {
			DragMap(-800);
			Play.Wait(3);
		}
		float end = Big.y;
		// A fling that runs past the end shows the last row.
		DragMap(300);
		Play.Wait(3);
		DragMap(-400);
		Play.Wait(3);
		Assert.Equal(end, Big.y, 1);
		Assert.Equal("13", Header);
		// Just after the drag the map overshoots past end, and within a second it springs back.
		DragMap(-400);
		Assert.True(Big.y < end);
		Play.Wait(1);
		Assert.Equal(end, Big.y, 1);
	}

	[Fact]
	public void EnergyIsRegainedEveryHalfHourUpToFive() {
		// Energy 2 with the last gain 75 minutes ago: two half-hours pass, giving 4, and
		// energyTime moves on 60 minutes so the 15 left over count toward the next point.
		DateTime then = DateTime.Now.AddMinutes(-75);
		Saved.Map("energy", "2", "energyTime", then.ToString());
		Assert.Equal("4", Functions.LoadData("energy"));
		Assert.Equal(then.AddMinutes(60).ToString(), Functions.LoadData("energyTime"));
		Assert.Single(Play.Find<HLabel>(l => l.text == "4"));
		Assert.True(Play.Shows("img_maohao.png") && !Play.Shows("img_full.png"));

		// 200 minutes would add six points, but energy stops at 5 and energyTime is removed once
		// full.
		Saved.Map("energy", "3", "energyTime", DateTime.Now.AddMinutes(-200).ToString());
		Assert.Equal("5", Functions.LoadData("energy"));
		Assert.False(Functions.hasKey("energyTime"));
		Assert.True(Play.Shows("img_full.png") && !Play.Shows("img_maohao.png"));

		// The open map counts on in real time.
		then = DateTime.Now.AddMinutes(-30).AddSeconds(2);
		// Two seconds short of a half-hour, so the point arrives while the map is open, within
		// WaitFor's five seconds.
		Saved.Map("energy", "3", "energyTime", then.ToString());
		Play.WaitFor(() => Functions.LoadData("energy") == "4", 5);
		Assert.Equal(then.AddMinutes(30).ToString(), Functions.LoadData("energyTime"));
		Assert.Single(Play.Find<HLabel>(l => l.text == "4"));

		// With no energy but item-6 saved, the map shows max and full, and a level still opens its
		// Start popup.
		Saved.Map("energy", "0", "item-6", "1");
		Assert.True(Play.Shows("max.png") && Play.Shows("img_full.png"));
		TapLevel("button_stage_now.png");
		Play.Wait(1.5f);
		Assert.True(Play.Shows("button_backtogame_en.png"));
	}

	[Fact]
	public void WithoutEnergyALevelOpensTheEnergyPopup() {
		Saved.Map("energy", "0", "energyTime", DateTime.Now.ToString());
		TapLevel("button_stage_now.png");
		Play.Wait(1.5f);
		Assert.Single(Play.Find<energyPopup>(p => true));
		Assert.False(Play.Shows("button_backtogame_en.png"));
		Play.TapButton("img_bg_popup2_11_en.png");
		Assert.IsType<Mall>(Play.Page);
	}

	[Fact]
	public void MapButtonsOpenShopPlayersAndMenu() {
		Saved.Map();
		Play.TapButton("button_store.png");
		Assert.IsType<Mall>(Play.Page);
		Play.TapButton("img_bg_popup_7.png");
		Assert.IsType<Map>(Play.Page);
		Play.TapButton("button_changeplayer.png");
		Assert.IsType<CharacterSelecting>(Play.Page);
		Play.TapButton("img_bg_popup_7.png");
		Assert.IsType<Map>(Play.Page);
		Play.TapButton("button_back.png");
		Assert.IsType<Intro>(Play.Page);
	}
}

public class PowerUpTests {
	// The summed price, the system-font text beside the small coin (null while hidden).
	static string Spending() {
		foreach (HSysLabel label in UnityEngine.Object.FindObjectsOfType<HSysLabel>()) {
			if (label.transform.position.x == 39 && label.gameObject.activeSelf) {
				return label.GetComponent<TextMesh>().text;
			}
		}
		return null;
	}

	/// <summary>
	/// The tutorial flag is set before the level is tapped; the tiles are the buttons drawn with
	/// img_bg_popup_21.png.
	/// </summary>
	static List<FButton> OpenFromMap(bool guided) {
		Saved.Map();
		PlayerPrefs.SetInt("powerupTutorial", guided ? 1 : 0);
		Play.Tap(Play.Sprites("button_stage_now.png")[0]);
		Play.Wait(1.5f);
		Play.TapButton("button_backtogame_en.png");
		return Play.Buttons("img_bg_popup_21.png");
	}

	[Fact]
	public void GuidedFirstPicksChargeAndStartTheRound() {
		List<FButton> tiles = OpenFromMap(true);
		Assert.Equal(5, tiles.Count);
		for (int i = 0; i < 3; i++) {
			Play.Tap(tiles[i]);
		}
		// Tiles 0, 1 and 2 sum to 2400, and starting charges it: 35000 − 2400 = 32600.
		Assert.Equal("2400", Spending());
		Play.TapButton("button_start_en.png");
		Assert.IsType<Game>(Play.Page);
		Assert.Equal("32600", Play.Coins);
		Assert.Equal(new List<int> { 0, 1, 2 }, Settings.powerupTempList);
		Assert.Equal(0, PlayerPrefs.GetInt("powerupTutorial"));
	}

	[Fact]
	public void GuideAcceptsOnlyTheFingersItem() {
		List<FButton> tiles = OpenFromMap(true);
		// The guide hides the close button and refuses tile 1, leaving the price at 0.
		Assert.False(Play.Shows("img_bg_popup_7.png"));
		Play.Tap(tiles[1]);
		Assert.Equal("0", Spending());
		Play.Tap(tiles[0]);
		Play.TapButton("powerup_0.png");
		Assert.Equal("600", Spending());
		Play.TapButton("button_start_en.png");
		Assert.IsType<PowerUpInterface>(Play.Page);
		Assert.Equal("35000", Play.Coins);
	}

	[Fact]
	public void PicksFillFreeSlotsInOrderUpToThree() {
		List<FButton> tiles = OpenFromMap(false);
		Play.Tap(tiles[4]);
		Play.Tap(tiles[1]);
		Play.Tap(tiles[2]);
		Assert.Equal("3000", Spending());
		// Tiles 4, 1 and 2 filled all three slots at 3000, so a fourth pick opens the full popup.
		Play.Tap(tiles[3]);
		Assert.True(Play.Shows("e_2_en.png"));
		Play.TapButton("button_ok_en.png");
		// Removing item 4 drops the sum to 1800, the price of items 1 and 2, so item 4 cost 1200;
		// tile 0 then adds 600 for 2400.
		Play.TapButton("powerup_4.png");
		Assert.Equal("1800", Spending());
		Play.Tap(tiles[0]);
		Assert.Equal("2400", Spending());
		Play.TapButton("button_start_en.png");
		Assert.Equal("32600", Play.Coins);
		Assert.Equal(new List<int> { 0, 1, 2 }, Settings.powerupTempList);
	}

	[Fact]
	public void SurvivalOffersSevenAndTooFewCoinsOpenTheShopOverIt() {
		// Survival with 1000 coins offers seven tiles; tile 6 costs 1500, more than the balance,
		// so start opens the out-of-coins popup and charges nothing.
		Saved.Menu("coin", "1000");
		PlayerPrefs.SetInt("powerupTutorial", 0);
		Play.TapButton("button_timing1_en.png");
		Play.TapButton("img_bg_popup_5_en.png");
		List<FButton> tiles = Play.Buttons("img_bg_popup_21.png");
		Assert.Equal(7, tiles.Count);
		Play.Tap(tiles[6]);
		Assert.Equal("1500", Spending());
		Play.TapButton("button_start_en.png");
		Assert.True(Play.Shows("outofmaobi_en.png"), ScreenPrinter.Print());
		Play.TapButton("img_bg_popup2_11_en.png");
		Assert.IsType<PowerUpInterface>(Play.Page);
		Assert.Single(Play.Find<IAP>(p => true));
		// While the shop covers the picker the price label is hidden; closing it brings the label
		// back at 1500.
		Assert.Null(Spending());
		Assert.Equal("1000", Play.Coins);
		Play.TapButton("img_bg_popup_7.png");
		Assert.Empty(Play.Find<IAP>(p => true));
		Assert.Equal("1500", Spending());
	}
}
