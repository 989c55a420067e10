/*
 * Drives the game through the Play host to check features tied to the time server: daily rewards,
 * the spinner and its free-spin clock, the leaderboard and friend scores. Seed writes saved state
 * before a test and reads back what the labels show, sorted top to bottom so whole columns can be
 * compared. Several tests set Play.ServerUp to false partway through to check the offline path.
 * Assertions read saved values back through Functions.LoadData.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

// A player past the tutorial with a character chosen, and what the system-font texts show.
static class Seed {
	/// <summary>
	/// Saves startDate in the invariant culture, the month-first form the game reads back. The
	/// daily-reward check then sees the player as having started startDaysAgo days before now, and
	/// 0 means today.
	/// </summary>
	public static void Player(int startDaysAgo = 0) {
		Saved.Menu("startDate", DateTime.Now.AddDays(-startDaysAgo).ToString(CultureInfo.InvariantCulture));
	}

	// Top to bottom.
	public static List<(string text, float x, float y)> Texts() {
		// Keeps only active labels that have a TextMesh with non-empty text, each paired with its
		// world position.
		List<(string, float, float)> found = new List<(string, float, float)>();
		foreach (HSysLabel label in UnityEngine.Object.FindObjectsOfType<HSysLabel>()) {
			TextMesh mesh = label.GetComponent<TextMesh>();
			if (label.gameObject.activeSelf && mesh != null && mesh.text != "") {
				found.Add((mesh.text, label.transform.position.x, label.transform.position.y));
			}
		}
		// Sorting by y descending puts the highest text first, since y grows upward. Labels on the
		// same row keep the order FindObjectsOfType returned.
		return found.OrderByDescending(t => t.Item3).ToList();
	}

	// The leaderboard's rows: names (left column) and scores (right column), top to bottom.
	public static List<string> Column(float x) {
		// Matches x exactly, so a label that is off the column's x by any amount drops out of the
		// list.
		return Texts().Where(t => t.x == x).Select(t => t.text).ToList();
	}

	/// <summary>
	/// Drags straight down by down units from the global origin of the first c_03.png sprite. A
	/// later test shows that 50 is too short to count as a pull, while 100 counts.
	/// </summary>
	public static void PullLever(float down) {
		Vector2 p = Play.Sprites("c_03.png")[0].LocalToGlobal(Vector2.zero);
		SceneLoader.Drag(p.x, p.y, p.x, p.y - down);
	}
}

public class ServerTests {
	/// <summary>
	/// The seven sample players in their expected display order on the board.
	/// </summary>
	static readonly string[] Samples = { "James", "Linda", "Mary", "Michael", "Emily", "William", "David" };

	[Fact]
	public void DailyRewardsADayAfterStartDateGiveCoinsAndGoOnToTheMode() {
		Seed.Player(1);
		// One day after the start date, with dailyCount 3, the reward is 3000 coins and the count
		// moves on to 4.
		Functions.SaveData("dailyCount", "3");
		long coins = GM.getCoin();
		Play.TapButton("button_stage_en.png");
		Assert.True(Play.Shows("text_collect_b3_en.png"), ScreenPrinter.Print());
		Play.TapButton("button_everyday_en.png", 1f);
		Assert.Equal(coins + 3000, GM.getCoin());
		Assert.Equal("4", Functions.LoadData("dailyCount"));
		// The start date is rewritten to the game's current day.
		Assert.Equal(Core.instance.now.Date, Convert.ToDateTime(Functions.LoadData("startDate")).Date);
		// Collecting goes on to the mode that the stage button led to, here the Map page.
		Assert.IsType<Map>(Play.Page);
	}

	[Fact]
	public void DailyRewardsComeOnceADayOnlyWithTheServerAndDaySevenStartsOver() {
		// A phone that writes dates day first; the server's dates and the saved ones are month first.
		CultureInfo phone = CultureInfo.CurrentCulture;
		CultureInfo dayFirst = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		dayFirst.DateTimeFormat.ShortDatePattern = "dd/MM/yyyy";
		// Changes the process culture for the whole test. The finally block puts it back so that
		// later tests parse dates as before.
		CultureInfo.CurrentCulture = dayFirst;
		try {
			Seed.Player(3);
			Functions.SaveData("dailyCount", "7");
			long coins = GM.getCoin();
			Play.TapButton("button_classical1_en.png");
			Play.TapButton("button_everyday_en.png", 1f);
			// On day seven the reward is 7000 coins, and dailyCount wraps to 1 rather than going
			// to 8.
			Assert.Equal(coins + 7000, GM.getCoin());
			Assert.Equal("1", Functions.LoadData("dailyCount"));
			Assert.IsType<PaiHangBang>(Play.Page);
			// The saved startDate reads back: started again the same day, the mode opens at once.
			Play.Restart();
			Assert.False(Core.instance.shouldShowDailyRewards);
			Play.TapButton("button_timing1_en.png");
			Assert.IsType<PaiHangBang>(Play.Page);
			Assert.True(Core.instance.HttpGetTime());
			Assert.True(Core.instance.HttpGetTime());
			// A start date two days back would be due a reward, but with the server down at
			// restart none is offered.
			Functions.SaveData("startDate", DateTime.Now.AddDays(-2).ToString(CultureInfo.InvariantCulture));
			Play.ServerUp = false;
			Play.Restart();
			Play.Wait(1);
			Assert.False(Core.instance.shouldShowDailyRewards);
		} finally {
			CultureInfo.CurrentCulture = phone;
		}
	}

	[Fact]
	public void SpinnerLeverPullWinsCoinsSpendsASpinAndStopsTheReels() {
		Play.Start();
		// Fixes Unity's random seed so the spin's outcome repeats on every run.
		UnityEngine.Random.seed = 7;
		// A double tap: the second tap comes within the button's 0.1 s delay.
		Play.Tap(Play.Buttons("button_zhuanpan.png")[0]);
		Play.TapButton("button_zhuanpan.png");
		// Despite the double tap, a single Spinner page opens.
		Assert.IsType<Spinner>(Play.Page);
		long coins = GM.getCoin();
		Seed.PullLever(100);
		// Buttons are blocked for the whole spin.
		Play.TapButton("img_bg_popup_7.png");
		Assert.IsType<Spinner>(Play.Page);
		// Maps each possible prize to the number in the head sprite name that all three reels must
		// stop on for that prize.
		Dictionary<long, int> heads = new Dictionary<long, int> {
			{ 500, 10 }, { 2500, 5 }, { 5000, 9 }, { 10000, 4 }, { 25000, 8 },
			{ 50000, 3 }, { 100000, 7 }, { 250000, 2 }, { 1000000, 13 }
		};
		long prize = GM.getCoin() - coins;
		Assert.True(heads.ContainsKey(prize), "won " + prize);
		// The pull uses one of three spins, leaving two.
		Assert.Equal(2, GM.getSpinChance());
		// Waits up to 5 s for the win banner before checking its text, which ends in a full-width
		// exclamation mark.
		Play.WaitFor(() => Play.Find<Banner>(b => true).Count > 0, 5f);
		Assert.Contains(Seed.Texts(), t => t.text == "CONGRATULATIONS!\n" + prize + " COINS！");
		// The x positions of the three reels, each of which must show the matching head within 1
		// unit of y 82.
		foreach (float x in new float[] { -160, -40, 80 }) {
			Assert.Contains(Play.Sprites("nhead" + heads[prize] + "n.png"), s => s.x == x && Math.Abs(s.y - 82) < 1);
		}
		// Some HLabel must show the new coin total.
		Assert.Contains(Play.Find<HLabel>(l => true), l => l.text == GM.getCoin().ToString());
	}

	[Fact]
	public void SpinnerButtonWithoutTheServerShowsNoConnection() {
		Seed.Player();
		Play.ServerUp = false;
		Play.TapButton("button_zhuanpan.png");
		// With the server down the page stays on Intro and shows c_13_en.png instead of opening
		// the Spinner.
		Assert.IsType<Intro>(Play.Page);
		Assert.True(Play.Shows("c_13_en.png"), ScreenPrinter.Print());
		Assert.False(com.pridelio.fangkuai.Functions.progressShown);
		// The popup blocks the buttons under it until its own button closes it.
		Play.TapButton("button_classical1_en.png");
		Assert.IsType<Intro>(Play.Page);
		Play.TapButton("button_ok_en.png");
		Play.TapButton("button_classical1_en.png");
		Assert.IsType<PaiHangBang>(Play.Page);
	}

	[Fact]
	public void WithoutSpinsTheSpinnerCountsDownAndOffersTheStore() {
		Play.Start();
		Functions.SaveData("spinnerChance", "0");
		Play.TapButton("button_zhuanpan.png");
		// With no spins left, the text counts down from just under four hours.
		Assert.Contains(Seed.Texts(), t => t.text.StartsWith("Next free spin in 3:59:"));
		Seed.PullLever(100);
		// A pull with no spins left changes nothing.
		Assert.Equal(0, GM.getSpinChance());
		Play.TapButton("img_bg_popup2_11_en.png");
		Assert.IsType<SpinnerStore>(Play.Page);
	}

	[Fact]
	public void ServerTimeGivesOneSpinAfterFourHoursWhenNoneAreLeft() {
		Play.Start();
		Play.TapButton("button_zhuanpan.png");
		// Opening the spinner stores spinnerTime, which the free-spin countdown is measured from.
		Assert.True(Functions.hasKey("spinnerTime"));
		// A drag that stops above y 60 is no pull.
		Seed.PullLever(50);
		Assert.Equal(3, GM.getSpinChance());
		Functions.SaveData("spinnerChance", "0");
		// Three hours since spinnerTime is short of the four needed, so no spin is granted.
		Functions.SaveData("spinnerTime", DateTime.Now.AddHours(-3).ToString());
		Assert.True(Core.instance.HttpGetTime());
		Assert.Equal(0, GM.getSpinChance());
		// At five hours one spin is granted, and spinnerTime restarts at the current time, checked
		// to within a minute.
		Functions.SaveData("spinnerTime", DateTime.Now.AddHours(-5).ToString());
		Assert.True(Core.instance.HttpGetTime());
		Assert.Equal(1, GM.getSpinChance());
		Assert.True(DateTime.Now - Convert.ToDateTime(Functions.LoadData("spinnerTime")) < TimeSpan.FromMinutes(1));
		// With one spin already held, an overdue countdown adds nothing: the grant comes only when
		// no spins are left.
		Functions.SaveData("spinnerTime", DateTime.Now.AddHours(-5).ToString());
		Core.instance.HttpGetTime();
		Assert.Equal(1, GM.getSpinChance());
		// A phone clock ahead of the server: the countdown's start is set back to server time.
		Functions.SaveData("spinnerTime", DateTime.Now.AddHours(-1).ToString());
		Functions.SaveData("fakeSpinnerTime", DateTime.Now.AddHours(5).ToString());
		Core.instance.HttpGetTime();
		// fakeSpinnerTime, set five hours ahead, must end 59 to 61 minutes in the past, the same
		// hour back that spinnerTime holds.
		TimeSpan ago = DateTime.Now - Convert.ToDateTime(Functions.LoadData("fakeSpinnerTime"));
		Assert.InRange(ago.TotalMinutes, 59, 61);
		Play.ServerUp = false;
		// HttpGetTime reports false when the server is unreachable.
		Assert.False(Core.instance.HttpGetTime());
	}

	[Fact]
	public void LeaderboardListsPlayersAndMeSortedAndScrolls() {
		Seed.Player();
		// At 25000 the player ranks fourth, so "Me" goes in at index 3 of the names, and the score
		// column holds 25000 at the same index.
		Functions.SaveData("classicScore", "25000");
		Play.TapButton("button_classical1_en.png");
		Assert.IsType<PaiHangBang>(Play.Page);
		List<string> names = Samples.ToList();
		names.Insert(3, "Me");
		Assert.Equal(names, Seed.Column(-70));
		Assert.Equal("25000", Seed.Column(230)[3]);
		float me = Seed.Texts().First(t => t.text == "Me").y;
		// A c_10.png sprite sits at exactly the player's row height.
		Assert.Contains(Play.Sprites("c_10.png"), s => s.LocalToGlobal(Vector2.zero).y == me);
		// A fling up runs past the end and springs back to the last row.
		SceneLoader.Drag(0, -100, 0, 100);
		Play.Wait(2);
		// The expected position comes from the start y. The second drag, further up, leaves it
		// unchanged, so the list stays pinned at its end.
		Assert.Equal(me + 8 * 96 - 392, Seed.Texts().First(t => t.text == "Me").y);
		SceneLoader.Drag(0, 100, 0, 250);
		Play.Wait(1);
		Assert.Equal(me + 8 * 96 - 392, Seed.Texts().First(t => t.text == "Me").y);
		// Closing returns to Intro, the page the board was opened from.
		Play.TapButton("img_bg_popup_7.png");
		Assert.IsType<Intro>(Play.Page);
		// Past 50,000 the other sample players are listed, all above "Me".
		Functions.SaveData("classicScore", "50500");
		Play.TapButton("button_classical1_en.png");
		Assert.Equal(Samples.Append("Me").ToList(), Seed.Column(-70));
	}

	[Fact]
	public void LeaderboardButtonsLeadToTheirPagesAndBack() {
		Seed.Player();
		Play.TapButton("button_timing1_en.png");
		// Each side page returns to the board when closed: IAP through its OK and close buttons,
		// and Spinner through close.
		Play.TapButton("button_plus1.png");
		Assert.IsType<IAP>(Play.Page);
		Play.TapButton("button_ok_en.png");
		Play.TapButton("img_bg_popup_7.png");
		Assert.IsType<PaiHangBang>(Play.Page);
		Play.TapButton("c_06_en.png");
		Assert.IsType<Spinner>(Play.Page);
		Play.TapButton("img_bg_popup_7.png");
		Assert.IsType<PaiHangBang>(Play.Page);
		Play.ServerUp = false;
		// Offline, the Spinner shortcut leaves the board in place and shows the c_13_en.png popup,
		// which must be dismissed before the next button answers.
		Play.TapButton("c_06_en.png");
		Assert.IsType<PaiHangBang>(Play.Page);
		Assert.True(Play.Shows("c_13_en.png"));
		Play.TapButton("button_ok_en.png");
		Play.TapButton("img_bg_popup_5_en.png");
		Assert.IsType<PowerUpInterface>(Play.Page);
	}

	[Fact]
	public void GameCenterFriendsAppearSortedInTheLeaderboard() {
		Seed.Player();
		// Setting G:2 as the local player makes Bob's row the one marked with c_10.png, as "Me" is
		// on the plain board.
		Core.instance.GCPlayerID = "G:2";
		// The cate value picks which board the friends belong to; every other key is a player ID
		// mapped to a name and a score.
		Core.instance.GCFriendInfoHandler("{\"cate\":\"com.pridelio.fangkuai.highscore\",\"G:1\":[\"Ann\",\"900\"],\"G:2\":[\"Bob\",\"1200\"]}");
		Play.TapButton("button_classical1_en.png");
		// Friends follow the seven samples, ordered by score: Bob with 1200 above Ann with 900.
		Assert.Equal(Samples.Concat(new[] { "Bob", "Ann" }), Seed.Column(-70));
		Assert.Equal(new[] { "1200", "900" }, Seed.Column(230).Skip(7));
		float bob = Seed.Texts().First(t => t.text == "Bob").y;
		Assert.Contains(Play.Sprites("c_10.png"), s => s.LocalToGlobal(Vector2.zero).y == bob);
	}

	[Fact]
	public void FriendScoresFillTheListOfTheirBoardAndReplaceIt() {
		Play.Start();
		Core core = Core.instance;
		core.GCFriendInfoHandler("{\"cate\":\"com.pridelio.fangkuai.survival\",\"G:1\":[\"Ann\",\"5\"],\"G:2\":[\"Bob\",\"70\"],\"G:3\":[\"Cy\",\"9\"]}");
		core.GCFriendInfoHandler("{\"cate\":\"com.pridelio.fangkuai.road\",\"G:4\":[\"Dee\",\"3\"]}");
		// Scores are compared as numbers: 70, 9, 5 gives Bob, Cy, Ann, where a text sort would put
		// Cy's "9" first.
		Assert.Equal(new[] { "Bob", "Cy", "Ann" }, core.survivalFriendList.Select(p => p.playerName));
		Assert.Equal(new[] { "G:2", "G:3", "G:1" }, core.survivalFriendList.Select(p => p.playerID));
		Assert.Equal("Dee", Assert.Single(core.roadFriendList).playerName);
		// Each message fills only the list its cate names, so the classic list stays empty.
		Assert.Empty(core.classicFriendList);
		core.GCFriendInfoHandler("{\"cate\":\"com.pridelio.fangkuai.survival\",\"G:1\":[\"Ann\",\"15\"]}");
		// A later message for the same board replaces the list rather than merging into it,
		// leaving only Ann with her new score.
		Assert.Equal("15", Assert.Single(core.survivalFriendList).playerScore);
	}
}
