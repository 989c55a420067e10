/*
 * Seeds saved values, restarts the app and checks the menu, the settings page and character
 * selection. Saved.Menu starts on fresh data, saves its defaults and then the caller's pairs, and
 * ends in Saved.Restart, which resets the static Settings before Play.Restart; Saved.Map goes on
 * to the map. Tests that need no chosen character call Play.Start and Saved.Restart directly.
 */
using System;
using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;

// Seeds saved values on a first-started phone, then starts the app again. The static Settings
// that carry state between pages are set back too, as in a new process (Play.Restart keeps them).
public static class Saved {
	/// <summary>
	/// Pairs are read two at a time; a trailing key without a value is skipped.
	/// </summary>
	public static void Restart(params string[] keyValues) {
		for (int i = 0; i + 1 < keyValues.Length; i += 2) {
			Functions.SaveData(keyValues[i], keyValues[i + 1]);
		}
		Settings.gameMode = "guanka";
		Settings.mapY = 0f;
		Settings.mapStage = 1;
		Play.Restart();
	}

	// The menu after the tutorial, with character 1 already chosen.
	public static void Menu(params string[] keyValues) {
		Play.Start();
		// Caller pairs are saved after the defaults, so Menu("selectedCharacter", "0") saves 1 and
		// then 0, leaving 0.
		List<string> all = new List<string> { "tutorial", "off", "selectedCharacter", "1" };
		all.AddRange(keyValues);
		Restart(all.ToArray());
	}

	public static void Map(params string[] keyValues) {
		Menu(keyValues);
		// Fails the test at once if the stage button leads anywhere but the map.
		Play.TapButton("button_stage_en.png");
		Assert.IsType<Map>(Play.Page);
	}
}

public class MenuTests {
	[Fact]
	public void TutorialMenuStartsClassicAtCharacterSelection() {
		Play.Start();
		// On a first start the tutorial menu has no stage button, and icon_1 goes to character
		// selection in classic mode.
		Assert.False(Play.Shows("button_stage_en.png"));
		Play.TapButton("icon_1.png");
		Assert.IsType<CharacterSelecting>(Play.Page);
		Assert.Equal("classic", Settings.gameMode);
	}

	[Fact]
	public void ModeButtonsMoveTheArrowsAndChooseTheMode() {
		Play.Start();
		// Tutorial off but no character saved, so choosing a mode leads to selection first.
		Saved.Restart("tutorial", "off");
		Assert.False(Play.Shows("icon_1.png"));
		FButton stage = Play.Buttons("button_stage_en.png")[0];
		FButton survival = Play.Buttons("button_timing1_en.png")[0];
		Assert.Single(Play.Buttons("button_classical1_en.png"));
		FSprite left = Play.Sprites("img_startarrow_left.png")[0];
		FSprite right = Play.Sprites("img_startarrow_right.png")[0];
		// The arrows begin at the stage row; tapping survival moves both to its row, mirrored
		// about x 0, and the mode is set within half a second.
		Assert.Equal(stage.y, left.y);
		Play.Tap(survival);
		Assert.Equal(survival.y, left.y);
		Assert.Equal(survival.y, right.y);
		Assert.True(left.x < 0 && right.x == -left.x);
		Play.Wait(0.5f);
		Assert.Equal("survival", Settings.gameMode);
		// No character chosen yet: selection comes first.
		Assert.IsType<CharacterSelecting>(Play.Page);
	}

	[Fact]
	public void StoreAndSettingsOpenAndOnlyTheMenuQuitsOnBack() {
		Play.Start();
		Play.TapButton("button_store.png");
		Assert.IsType<Mall>(Play.Page);
		Play.TapButton("img_bg_popup_7.png");
		Assert.IsType<Intro>(Play.Page);
		Play.TapButton("button_setup.png");
		Assert.IsType<Setup>(Play.Page);
		// Back on the settings page does not quit; only back on the menu sets quitRequested.
		SceneLoader.Back();
		Assert.False(Application.quitRequested);
		Play.TapButton("button_start_fanhui_en.png");
		Assert.IsType<Intro>(Play.Page);
		SceneLoader.Back();
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void SettingsSwitchMusicAndTutorialAndContact() {
		Play.Start();
		Play.TapButton("button_setup.png");
		// The first sound tap mutes and saves music as off; Play.Restart keeps saved data, so the
		// mute still holds after it.
		Play.TapButton("new_sound1_en.png");
		Assert.True(FSoundManager.isMuted);
		Assert.Equal("off", PlayerPrefs.GetString("music"));
		Play.TapButton("new_guild1_en.png");
		Assert.True(Play.Shows("new_guild2_en.png"));
		Play.TapButton("img_contactus_en.png");
		Assert.StartsWith("mailto:", Application.lastURL);
		Play.TapButton("button_start_fanhui_en.png");
		Assert.IsType<Intro>(Play.Page);
		Assert.True(Play.Shows("button_stage_en.png"), ScreenPrinter.Print());
		// The saved setting holds at the next start.
		Play.Restart();
		Assert.True(FSoundManager.isMuted);
	}

	[Fact]
	public void TutorialSwitchSetsEveryTutorialFlag() {
		Play.Start();
		Play.TapButton("button_setup.png");
		Play.TapButton("new_guild1_en.png");
		// The string flags read off and the int flags 0 until the switch is turned on, which sets
		// all nine.
		string[] flags = { "tutorial", "tutorial-fever", "tutorial-counter", "tutorial-matrix" };
		string[] shows = { "showTutorial4", "showTutorial8", "showTutorial13", "showTutorial14", "showTutorial16" };
		foreach (string f in flags) {
			Assert.Equal("off", PlayerPrefs.GetString(f));
		}
		foreach (string s in shows) {
			Assert.Equal(0, PlayerPrefs.GetInt(s));
		}
		Play.TapButton("new_guild2_en.png");
		foreach (string f in flags) {
			Assert.Equal("on", PlayerPrefs.GetString(f));
		}
		foreach (string s in shows) {
			Assert.Equal(1, PlayerPrefs.GetInt(s));
		}
		// Tapping the sound switch twice, with short settles, leaves music on.
		Play.TapButton("new_sound1_en.png", 0.1f);
		Play.TapButton("new_sound2_en.png", 0.1f);
		Assert.False(FSoundManager.isMuted);
		Assert.Equal("on", PlayerPrefs.GetString("music"));
	}
}

public class CharacterTests {
	[Fact]
	public void PickAnOwnedCharacterAndConfirm() {
		// Saving character 0 over the default sends the stage button to character selection
		// instead of the map.
		Saved.Menu("selectedCharacter", "0");
		Play.TapButton("button_stage_en.png");
		Assert.IsType<CharacterSelecting>(Play.Page);
		Play.TapButton("button_cha_unlock.png");
		Assert.True(Play.Shows("nhead1n.png"));
		Play.TapButton("button_done2_en.png");
		Assert.Equal("1", Functions.LoadData("selectedCharacter"));
		Assert.IsType<Map>(Play.Page);
	}

	[Fact]
	public void LockedCharactersAndNoPickDoNothing() {
		Play.Start();
		Play.TapButton("icon_1.png");
		// Done before any pick, and a locked character, both leave the page and the saved
		// character 0 unchanged.
		Play.TapButton("button_done1_en.png");
		Play.TapButton("button_cha_lock.png");
		Assert.True(Play.Shows("button_done1_en.png"));
		Play.TapButton("button_done1_en.png");
		Assert.IsType<CharacterSelecting>(Play.Page);
		Assert.Equal("0", Functions.LoadData("selectedCharacter"));
		// The first pick in classic goes straight into the round.
		Play.TapButton("button_cha_unlock.png");
		Play.TapButton("button_done2_en.png");
		Assert.IsType<Game>(Play.Page);
	}

	// Only reached when a character is listed as unlocked but not yet bought (c<n>b "false").
	[Fact]
	public void ListedCharacterCosts10000Coins() {
		Play.Start();
		// Character 2 is listed but c2b is false, so done shows the change tip and keeps character
		// 1 until confirm charges 10000: 35000 − 10000 = 25000.
		Saved.Restart("unlockedCharacters", "1,2", "selectedCharacter", "1");
		Play.TapButton("icon_1.png");
		Play.Tap(Play.Buttons("button_cha_unlock.png")[1]);
		Play.TapButton("button_done2_en.png");
		Assert.True(Play.Shows("text_changetip_en.png"), ScreenPrinter.Print());
		Assert.Equal("1", Functions.LoadData("selectedCharacter"));
		Play.TapButton("button_confirm_en.png");
		Assert.Equal("25000", Play.Coins);
		Assert.Equal("true", Functions.LoadData("c2b"));
		Assert.Equal("2", Functions.LoadData("selectedCharacter"));
		Assert.IsType<Game>(Play.Page);
	}

	[Fact]
	public void TooFewCoinsForACharacterLeadToTheShop() {
		Play.Start();
		// 9999 is one coin short of 10000, so confirm shows the no-coins tip and nothing is
		// charged, bought or selected.
		Saved.Restart("unlockedCharacters", "1,2", "selectedCharacter", "1", "coin", "9999");
		Play.TapButton("icon_1.png");
		Play.Tap(Play.Buttons("button_cha_unlock.png")[1]);
		Play.TapButton("button_done2_en.png");
		Play.TapButton("button_confirm_en.png");
		Assert.True(Play.Shows("text_coinzero_en.png"), ScreenPrinter.Print());
		Assert.Equal("9999", Play.Coins);
		Assert.Equal("false", Functions.LoadData("c2b"));
		Assert.Equal("1", Functions.LoadData("selectedCharacter"));
		Play.TapButton("button_confirm_en.png");
		Assert.IsType<Mall>(Play.Page);
		// Reached from classic, the shop leads back to the menu.
		Play.TapButton("img_bg_popup_7.png");
		Assert.IsType<Intro>(Play.Page);
	}
}
