/*
 * Drives the store and the coin wheel through the Play host, checking what each purchase costs,
 * what it grants and where each close or confirm leads. ShopTests seeds saved state and opens the
 * Mall from the map or the menu. WheelTests adds a ZhuanPan to the map page directly. Both start
 * from 35000 coins unless a test seeds fewer, and they read results back from saved data and the
 * coin display.
 */
using System;
using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;

public class ShopTests {
	/// <summary>
	/// Seeds the map state with the given key/value pairs, then opens the Mall with the map's store
	/// button.
	/// </summary>
	static void OpenFromMap(params string[] keyValues) {
		Saved.Map(keyValues);
		Play.TapButton("button_store.png");
		Assert.IsType<Mall>(Play.Page);
	}

	[Fact]
	public void BuyEnergyForCoins() {
		OpenFromMap();
		Play.Tap(Play.Sprites("button_get1_en.png")[0]);
		// From 35000 coins one energy costs 500: coins drop to 34500, energy goes from 5 to 6, and
		// the Mall's own label updates too.
		Assert.Equal("34500", Play.Coins);
		Assert.Equal("6", Functions.LoadData("energy"));
		Assert.Equal("34500", ((Mall)Play.Page).coin.text);
		Play.TapButton("img_bg_popup_7.png");
		Assert.IsType<Map>(Play.Page);
	}

	[Fact]
	public void TooFewCoinsShowThePopupThenTheStore() {
		// 499 is one short of the 500 price, so nothing is spent and energy stays at 5.
		OpenFromMap("coin", "499");
		Play.Tap(Play.Sprites("button_get1_en.png")[0]);
		Assert.True(Play.Shows("text_coinzero_en.png"), ScreenPrinter.Print());
		Assert.Equal("499", Play.Coins);
		Assert.Equal("5", Functions.LoadData("energy"));
		// The popup holds the rows until it is answered.
		Play.Tap(Play.Sprites("button_get1_en.png")[0]);
		// A second tap while the popup is up adds no second popup.
		Assert.Single(Play.Find<Popup>(p => true));
		Play.TapButton("button_cancel_en.png");
		Assert.Empty(Play.Find<Popup>(p => true));
		Play.Tap(Play.Sprites("button_get1_en.png")[0]);
		Play.TapButton("button_confirm_en.png");
		Assert.IsType<IAP>(Play.Page);
		Play.TapButton("img_bg_popup_7.png");
		Assert.IsType<Mall>(Play.Page);
		// The Mall remembers that it was opened from the map.
		Assert.Equal("map", ((Mall)Play.Page)._prev);
	}

	[Fact]
	public void OwnedOneTimeItemsHaveNoBuyButton() {
		Saved.Menu("item-6", "1", "item-8", "1");
		Play.TapButton("button_store.png");
		// With item-6 and item-8 owned, two buy buttons remain.
		Assert.Equal(2, Play.Sprites("button_iapbuy_en.png").Count);
		Assert.True(Play.Shows("mall_7_en.png") && Play.Shows("mall_9_en.png"));
		Play.TapButton("button_plus1.png");
		Assert.IsType<IAP>(Play.Page);
		Play.TapButton("img_bg_popup_7.png");
		// Two closes unwind IAP, then the Mall, back to Intro.
		Play.TapButton("img_bg_popup_7.png");
		Assert.IsType<Intro>(Play.Page);
	}
}

public class WheelTests {
	// The wheel that the map adds for its "setup" button (Map.HandleButtonSignalRelease).
	static void OpenWheel(params string[] keyValues) {
		Saved.Map(keyValues);
		// Adds the wheel as a child of the current page instead of opening a new page.
		Play.Page.AddChild(new ZhuanPan());
	}

	/// <summary>
	/// Maps each prize image the wheel can stop on to the saved key and the amount it grants,
	/// joined by "+".
	/// </summary>
	static readonly Dictionary<string, string> prizes = new Dictionary<string, string> {
		{ "parts_coin500.png", "coin+500" }, { "parts_coin200.png", "coin+200" },
		{ "parts_coin100.png", "coin+100" }, { "parts_coin50.png", "coin+50" },
		{ "parts_Lightning.png", "item-1+1" }, { "parts_Frozen.png", "item-2+1" },
		{ "parts_Diamond.png", "item-3+1" }
	};

	[Fact]
	public void SpinCosts100AndGrantsThePrizeShownWhenTheWheelStops() {
		OpenWheel();
		Play.TapButton("zhuanpan_start_en.png");
		// A spin costs 100, so 35000 becomes 34900 as soon as it starts.
		Assert.Equal("34900", Play.Coins);
		Play.TapButton("button_close.png");
		// Closing mid-spin is ignored and the wheel stays.
		Assert.Single(Play.Find<ZhuanPan>(z => true));
		Play.Wait(10.5f);
		string shown = null;
		foreach (string image in prizes.Keys) {
			if (Play.Shows(image)) {
				shown = image;
			}
		}
		Assert.NotNull(shown);
		string[] gain = prizes[shown].Split('+');
		// Coins are checked against 34900 plus the prize, so coin+500 expects 35400. Item counts
		// are expected to start from 0, so item-2+1 expects "1".
		long before = gain[0] == "coin" ? 34900 : 0;
		Assert.Equal((before + long.Parse(gain[1])).ToString(), Functions.LoadData(gain[0]));
		Play.Wait(3);
		// After the wait, closing removes the wheel and buttons take touches again.
		Play.TapButton("button_close.png");
		Assert.Empty(Play.Find<ZhuanPan>(z => true));
		Assert.True(Futile.buttonsTouchable);
	}

	[Fact]
	public void TooFewCoinsForASpinLeadToTheShop() {
		OpenWheel("coin", "99");
		Play.TapButton("zhuanpan_start_en.png");
		// 99 is below the 100 cost: nothing is spent, the wheel closes, and the coin popup offers
		// the Mall.
		Assert.Equal("99", Play.Coins);
		Assert.Empty(Play.Find<ZhuanPan>(z => true));
		Assert.True(Play.Shows("text_coinzero_en.png"));
		Play.TapButton("button_confirm_en.png");
		Assert.IsType<Mall>(Play.Page);
	}
}
