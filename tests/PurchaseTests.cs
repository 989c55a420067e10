/*
 * Checks store purchases against the completePurchases flag, which Play.Restart clears. With it
 * clear, the shop's buy buttons, its popups and the spinner store leave coins, spins, items,
 * characters and purchaseCount unchanged; with it set, each grant is checked against running
 * totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

public class PurchaseTests {
	// The Mall's buy button of item i + 1 (a sprite that the shop's scroll view handles).
	static void TapMallItem(int item) {
		// Buy sprites carry a zero-based index in data, so TapMallItem(6) looks for data 5;
		// exactly one match must be shown.
		List<FSprite> found = Play.Find<FSprite>(s => s.element.name == "button_iapbuy_en.png" && (int)s.data == item - 1);
		Assert.True(found.Count == 1, "no item-" + item + " on\n" + ScreenPrinter.Print());
		Play.Tap(found[0]);
		Play.Wait(0.5f);
	}

	// From the menu: the spinner, then its shop.
	static void OpenSpinnerStore() {
		Play.TapButton("button_zhuanpan.png");
		Play.TapButton("c_03_2_en.png");
		Assert.IsType<SpinnerStore>(Play.Page);
	}

	[Fact]
	public void BuyButtonsWithTheStoreUnpaidGrantNothing() {
		Play.Start();
		Play.TapButton("button_store.png");
		TapMallItem(6);
		TapMallItem(8);
		Play.TapButton("button_plus1.png");
		Play.TapButton("button_ok_en.png");
		Play.TapButton("button_iapbuy_en.png");
		Play.TapButton("img_bg_popup_7.png");
		Play.TapButton("img_bg_popup_7.png");
		OpenSpinnerStore();
		Play.TapButton("button_iapbuy_en.png");
		Assert.Equal("35000", Play.Coins);
		Assert.Equal(3, GM.getSpinChance());
		Assert.Equal("0", Functions.LoadData("item-6"));
		Assert.Equal("1", Functions.LoadData("unlockedCharacters"));
		Assert.Equal("true", Functions.LoadData("showAD"));
		Assert.Equal(0, PlayerPrefs.GetInt("purchaseCount"));
	}

	[Fact]
	public void CompletedPurchasesGrantCoinsItemsCharactersAndSpins() {
		Play.Start();
		com.pridelio.Base.completePurchases = true;
		Play.TapButton("button_store.png");
		Play.TapButton("button_plus1.png");
		Play.TapButton("button_ok_en.png");
		// Each pack, in on-screen order, adds its entry of gains to the running total, which the
		// shown coin label must match at the end.
		long coins = GM.getCoin();
		List<FButton> packs = Play.Buttons("button_iapbuy_en.png");
		long[] gains = { 50000, 110000, 280000, 660000, 980000 };
		for (int i = 0; i < packs.Count; i++) {
			Play.Tap(packs[i]);
			Assert.Equal(coins += gains[i], GM.getCoin());
		}
		Assert.Contains(Play.Find<HLabel>(l => true), l => l.text == coins.ToString());
		Assert.Equal("false", Functions.LoadData("showAD"));
		Play.TapButton("img_bg_popup_7.png");
		Assert.IsType<Mall>(Play.Page);

		TapMallItem(6);
		Assert.Equal("1", Functions.LoadData("item-6"));
		Assert.IsType<Mall>(Play.Page);
		Assert.Equal(3, Play.Sprites("button_iapbuy_en.png").Count);
		TapMallItem(8);
		// Item 8 unlocks characters up to 7: c2b to c7b read true and c8b to c13b false.
		Assert.Equal("1,2,3,4,5,6,7", Functions.LoadData("unlockedCharacters"));
		for (int c = 2; c <= 13; c++) {
			Assert.Equal(c <= 7 ? "true" : "false", Functions.LoadData("c" + c + "b"));
		}
		// Five coin packs and two items make 7; the four spin packs after it leave the count at 7.
		Assert.Equal(7, PlayerPrefs.GetInt("purchaseCount"));

		Play.TapButton("img_bg_popup_7.png");
		OpenSpinnerStore();
		int spins = GM.getSpinChance();
		int[] packSpins = { 62, 30, 17, 5 };
		List<FButton> buy = Play.Buttons("button_iapbuy_en.png");
		for (int i = 0; i < buy.Count; i++) {
			Play.Tap(buy[i]);
			Assert.Equal(spins += packSpins[i], GM.getSpinChance());
		}
		Assert.Equal(7, PlayerPrefs.GetInt("purchaseCount"));
	}
}
