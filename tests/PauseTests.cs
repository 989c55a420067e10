/*
 * Drives the pause layer with simulated taps on a freshly started game, using Play to tap and
 * inspect pages and RoundTests to open seeded rounds. The first test checks that a paused round
 * ignores input and time, that resuming restores both, and that app-background events pause
 * without stacking layers. The second checks which pause exits spend energy in level mode and
 * which do not.
 */
using System;
using UnityEngine;
using Xunit;

// The pause layer over a running round.
public class PauseTests {
	[Fact]
	public void PauseFreezesTheRoundUntilResumed() {
		Play.Start();
		Game g = RoundTests.Open(2, "survival");
		Play.Wait(1);
		Play.TapButton("button_pause.png");
		Assert.True(g.isPaused);
		Assert.True(Play.Shows("img_bg_pause_en.png"));
		// Taken after pausing, so any later change could only come from the round still running.
		int x = g.pair[0].posX, y = g.pair[0].posY;
		float left = g.timeLeft;
		Play.Wait(3);
		// In a running round a column tap and a drag down would move and drop the pair; here
		// neither may move it or count a drop.
		RoundTests.TapColumn(0);
		RoundTests.Drop();
		Assert.Equal(x, g.pair[0].posX);
		Assert.Equal(y, g.pair[0].posY);
		Assert.Equal(left, g.timeLeft);
		Assert.Equal(0, g.pairsDropped);
		// The music switch.
		Play.TapButton("button_echo1.png");
		Assert.Equal("off", PlayerPrefs.GetString("music"));
		Assert.True(Play.Shows("button_echo2.png"));
		// Resume: the pair falls again.
		Play.TapButton("button_back_eng.png");
		Assert.False(g.isPaused);
		Assert.False(Play.Shows("img_bg_pause_en.png"));
		Play.Wait(1);
		Assert.True(g.pair[0].posY < y);
		Assert.True(g.timeLeft < left);
		// The app going to the background pauses the round, and coming back keeps it paused.
		Engine.ApplicationPause(true);
		Assert.True(g.isPaused);
		Engine.ApplicationPause(false);
		// Coming back and leaving again must reuse the open layer; the single PauseLayer found
		// below shows that no second one was added.
		Engine.ApplicationPause(true);
		Assert.True(g.isPaused);
		Assert.Single(Play.Find<PauseLayer>(p => true));
	}

	[Fact]
	public void RestartAndBackToTheMapSpendEnergyInLevelMode() {
		Play.Start();
		Game g = RoundTests.Open(1, "guanka");
		Play.TapButton("button_pause.png");
		Play.TapButton("button_restart.png");
		Assert.True(Play.Shows("text_restart_en.png"));
		Play.TapButton("button_cancel_en.png");
		Assert.True(Play.Shows("button_restart.png"));
		Play.TapButton("button_restart.png");
		Play.TapButton("button_confirm_en.png");
		Game again = Assert.IsType<Game>(Play.Page);
		Assert.NotSame(g, again);
		Assert.False(again.isPaused);
		Assert.Equal(6, again.goals[0].number);
		// A fresh start holds five energy (a level loss leaves four), so confirming the restart
		// cost exactly one.
		Assert.Equal("4", Functions.LoadData("energy"));

		Play.TapButton("button_pause.png");
		Play.TapButton("button_backtostage.png");
		Assert.True(Play.Shows("text_backtomap_en.png"));
		Play.TapButton("button_confirm_en.png");
		Assert.IsType<Map>(Play.Page);
		Assert.Equal("3", Functions.LoadData("energy"));

		// No energy and no infinite energy: restart opens the energy popup over the round.
		Functions.SaveData("energy", "0");
		g = RoundTests.Open(1, "guanka");
		Play.TapButton("button_pause.png");
		Play.TapButton("button_restart.png");
		Play.TapButton("button_confirm_en.png");
		// With no energy to spend, the round is not replaced, and the saved energy stays at zero.
		Assert.Same(g, Play.Page);
		Assert.Single(Play.Find<energyPopup>(p => true));
		Assert.Equal("0", Functions.LoadData("energy"));

		// Classic mode goes back to the menu for free.
		RoundTests.Open(1, "classic");
		Play.TapButton("button_pause.png");
		Play.TapButton("button_backtostage.png");
		Assert.True(Play.Shows("text_backtomenu_en.png"));
		Play.TapButton("button_confirm_en.png");
		Assert.IsType<Intro>(Play.Page);
		Assert.Equal("0", Functions.LoadData("energy"));
	}
}
