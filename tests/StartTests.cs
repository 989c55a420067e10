/*
 * Checks a first start: the Intro page with 35000 coins, 5 energy, the tutorial on, a saved start
 * date and a daily reward pending.
 */
using System;
using UnityEngine;
using Xunit;

public class StartTests {
	[Fact]
	public void FirstStartArchivesAndShowsTheMenu() {
		Play.Start();
		Assert.IsType<Intro>(Play.Page);
		Assert.Equal("35000", Play.Coins);
		Assert.Equal("5", Functions.LoadData("energy"));
		Assert.Equal("on", PlayerPrefs.GetString("tutorial"));
		Assert.True(Functions.hasKey("startDate"));
		Assert.True(Core.instance.shouldShowDailyRewards);
		Assert.Single(Play.Buttons("icon_1.png"));
	}
}
