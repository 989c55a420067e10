using System;

/// <summary>
/// Coins, spin chances and local best scores, kept in the saved data.
/// </summary>
public static class GM {
	public static long getCoin() {
		return Convert.ToInt64(Functions.LoadData("coin"));
	}

	public static void SpendCoins(long amount) {
		Functions.SaveData("coin", (getCoin() - amount).ToString());
	}

	public static int getSpinChance() {
		return Convert.ToInt32(Functions.LoadData("spinnerChance"));
	}

	public static void GiveSpinChance(int count) {
		Functions.SaveData("spinnerChance", (getSpinChance() + count).ToString());
	}

	public static void SpendSpinChance() {
		Functions.SaveData("spinnerChance", (getSpinChance() - 1).ToString());
	}

	/// <summary>
	/// Keeps the best score of the mode being played; level mode keeps none.
	/// </summary>
	public static void SaveLocalScore(long score) {
		string key;
		if(Settings.gameMode == "classic") {
			key = "classicScore";
		} else if(Settings.gameMode == "survival") {
			key = "survivalScore";
		} else {
			return;
		}
		if(!Functions.hasKey(key) || score > Convert.ToInt64(Functions.LoadData(key))) {
			Functions.SaveData(key, score.ToString());
		}
	}
}
