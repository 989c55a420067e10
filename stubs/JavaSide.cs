// Stands in for the app's Java side on Android (com.pridelio.Base: ads and billing;
// com.pridelio.fangkuai.Functions: progress, exit, server date), which AndroidJavaClass calls by
// these full names. It shows nothing and charges nothing.
using System;
using System.Net.Http;
using UnityEngine;

namespace com.pridelio {
	public static class Base {
		// What the ad calls last asked for.
		public static bool bannerShown;
		public static int popupAdsShown;
		// Off: the store answers unpaid and nothing is granted. Only a test's own call turns it
		// on; then a purchase completes the way the store's callback does on a phone.
		public static bool completePurchases;

		// The inverse of the table in Core.IAPPurchase.
		static readonly string[] products = {
			"com.pridelio.fangkuai.s0", "com.pridelio.fangkuai.s1", "com.pridelio.fangkuai.s2",
			"com.pridelio.fangkuai.s3", "com.pridelio.fangkuai.mao0", "com.pridelio.fangkuai.mao1",
			"com.pridelio.fangkuai.mao33", "com.pridelio.fangkuai.mao68", "com.pridelio.fangkuai.mao98",
			"com.pridelio.fangkuai.mao6", "com.pridelio.fangkuai.mao7", "com.pridelio.fangkuai.mao8",
			"com.pridelio.fangkuai.mao9"
		};

		public static void c2d_open_ad() {
			bannerShown = true;
		}

		public static void c2d_close_ad() {
			bannerShown = false;
		}

		public static void c2d_show_popupad() {
			popupAdsShown++;
		}

		public static void c2d_pay(int index) {
			if (!completePurchases) {
				Debug.Log("Purchase " + index + ": not paid");
				return;
			}
			Core.instance.gameObject.SendMessage("receivePurchaseInfo", products[index]);
		}

		public static void c2d_restore_order() {
		}
	}
}

namespace com.pridelio.fangkuai {
	public static class Functions {
		public const string TimeURL = "http://gameserver.example/tmp_4_hww/time.php";
		public static bool progressShown;
		static readonly HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(3) };

		public static void showProgress() {
			progressShown = true;
		}

		public static void closeProgress() {
			progressShown = false;
		}

		public static void exit() {
			Application.Quit();
		}

		// The game's time server's answer, or null when it does not answer.
		public static string GetServerDate() {
			try {
				HttpResponseMessage response = client.GetAsync(TimeURL).Result;
				if (!response.IsSuccessStatusCode) {
					return null;
				}
				return response.Content.ReadAsStringAsync().Result.Trim();
			} catch (Exception e) {
				Debug.Log(e.GetBaseException().Message);
				return null;
			}
		}
	}
}
