/*
 * Builds the end-of-round results screen and then animates its score and coin counters. The
 * constructor records the round, clears the temporary power-up list, saves the score, lays out
 * every sprite and label, reports score achievements and loads leaderboard players on iPhone. Its
 * last step subscribes Update to Futile's per-frame signal. Update then raises hidden counters
 * toward the final score and coin values, writing them into scoreLabel and coinLabel. The single
 * button picks the next page from status, and HandleRemovedFromStage removes the Update
 * subscription and stops sound.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;

public class GameoverLayer : FContainer
{
	private HLabel scoreLabel;
	private HLabel coinLabel;
	/// <summary>
	/// Per-update step of the score counter, set in the constructor to ceil(score / 60), so the
	/// count finishes in about 60 updates.
	/// </summary>
	private long plusRateScore;
	private long plusRateCoin;
	private long _score;
	private long _coin;
	/// <summary>
	/// Value the score label currently shows; starts at 0 and Update moves it toward _score.
	/// </summary>
	private long hiddenScore;
	private long hiddenCoin;
	private int _stars;
	private int plusStar;
	private FSprite[] starSprite;
	private string _status;
	/// <summary>
	/// Set once the score counter reaches its target, so StopSound is called only one time.
	/// </summary>
	private bool tagSoundStop;

	public GameoverLayer (string score, string coin, string status, int stars)
	{
		// roundCount is read before it is incremented, so the review check sees 0, 5, 10 and so
		// on. A missing key reads as 0, so the very first round qualifies on iPhone when the
		// stored "reviewed" value is "no".
		int roundCount = PlayerPrefs.GetInt("roundCount");
		PlayerPrefs.SetInt("roundCount", roundCount + 1);
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			if(roundCount % 5 == 0)
			{
				if (Functions.LoadData("reviewed") == "no")
				{
					Core.alertReview();
				}
					
			}
		}
		Settings.powerupTempList.Clear();
		GM.SaveLocalScore(Convert.ToInt64(score));
		FSoundManager.PlaySound("sfx_result");
		// Dividing by 60 and rounding up makes the step at least 1 for any positive score. For
		// example, 1000 / 60 = 16.67 rounds up to 17. After 59 updates the counter passes 1000 at
		// 1003, and Update snaps it back to 1000.
		plusRateScore = Mathf.CeilToInt(Convert.ToInt64(score) / 60.0f);
		plusRateCoin = Mathf.CeilToInt(Convert.ToInt64(coin) / 60.0f);
		_score = Convert.ToInt64(score);
		_coin = Convert.ToInt64(coin);
        hiddenScore = 0;
        hiddenCoin = 0;
        _stars = stars;
        _status = status;
        starSprite = new FSprite[3];

        #region bg
        FSprite bg = new FSprite ("bg.png");
        AddChild (bg);
        #endregion
		
        #region upper and lower
        FSprite lower = new FSprite("img_ui_bottom.png");
        // Aligns the bar's bottom edge with the background's: move down half the background
        // height, then up half the bar height. The top bar below mirrors this.
        lower.y -= bg.textureRect.height / 2;
        lower.y += lower.height / 2;
        AddChild(lower);

        FSprite top = new FSprite("img_ui_top.png");
        top.y += bg.textureRect.height / 2;
        top.y -= top.height / 2;
        AddChild(top);
        #endregion

        #region bg_popup
        FSprite bgPopup = new FSprite ("img_bg_popup_10.png");
        bgPopup.y = bgPopup.height / 2;
        bgPopup.y += 312f;
        AddChild (bgPopup);
        #endregion

        #region coin label
        HLabel coinTotal = new HLabel("number_coin_big", Functions.LoadData("coin"));
        coinTotal.setAlign("right");
        coinTotal.y = 358f;
        coinTotal.x += 190f;
        AddChild(coinTotal);
        #endregion
		
        #region average line
        FSprite average = new FSprite("img_bg_popup_18.png");
        average.y = average.height / 2 - 248;
        AddChild(average);
        #endregion

        #region pass
        // Stars appear only on a win, as three sprites one star width apart, the first centred 110
        // left of the origin. The first "stars" of them are filled and the rest use the empty
        // background art. On other statuses starSprite keeps null entries.
        if (status == "win") {
            for (int i = 0; i < 3; i++) {
                FSprite star = new FSprite (i < stars ? "img_starbig.png" : "img_starbigbg.png");
                star.x = i * star.width;
                star.x -= 110;
                star.y = star.y + 254;
                AddChild (star);
                starSprite [i] = star;

            }
        }
        #endregion
        
        #region score
        FSprite middle = new FSprite( Functions.Localized("img_bg_popup_19.png"));
        middle.y = middle.height / 2 - 114;
        middle.x = middle.width / 2 - 240;
        AddChild(middle);

        FSprite bottom = new FSprite( Functions.Localized("img_bg_popup_19-1.png"));
        bottom.y = bottom.height / 2 - 194;
        bottom.x = middle.x;
        AddChild(bottom);
        // Both counters start at "0"; Update writes the animated counts into them.
        scoreLabel = new HLabel("number_overscore", "0");
        scoreLabel.x -= 30f;
        scoreLabel.x += 246f;
        scoreLabel.y = middle.y;
        scoreLabel.setAlign("right");
        AddChild(scoreLabel);

        coinLabel = new HLabel("number_overcoin", "0");
        coinLabel.x = scoreLabel.x - 32;
        coinLabel.y = bottom.y;
        coinLabel.setAlign("right");
        AddChild(coinLabel);

        FSprite coinSprite = new FSprite("catcoin.png");
        coinSprite.width = 40f;
        coinSprite.height = 40f;
        coinSprite.y = bottom.y;
        coinSprite.x = coinLabel.x + 20;
        AddChild(coinSprite);
        #endregion
        
        #region bg
        // Any status other than the three handled here leaves titleName empty, and that empty name
        // is then localized and used as the sprite name.
        string titleName = string.Empty;
        if (status == "win") {
            titleName = "img_bg_popup_16.png";
        } else if (status == "lose") {
            titleName = "img_bg_popup_17.png";
        } else if (status == "gameover") {
            titleName = "img_bg_popup_14.png";
        }
        titleName = Functions.Localized(titleName);
        FSprite title = new FSprite(titleName);
        title.y = title.height / 2 - 20;
        title.x = 96;
        AddChild(title);
        #endregion
  
        #region cute pic

        string image = string.Empty;
        if (status == "win" || status == "gameover") {
            // Win and gameover use the selected character's "n" head, any other status its "lose"
            // head. The sprite name is built from the stored selectedCharacter value.
            image = "nhead" + Functions.LoadData("selectedCharacter") + "n.png";
        } else {
            image = "nhead" + Functions.LoadData("selectedCharacter") + "lose.png";
        }
        FSprite cutepic = new FSprite(image);
        cutepic.y += 72;
        cutepic.x = cutepic.x - cutepic.width / 1.8f;
        AddChild(cutepic);
        #endregion

        #region show achievemnets
        // Achievements are reported only for a gameover status, and every threshold the score
        // meets is reported, not just the highest. A classic score of 250000 reports the first
        // three classic identifiers.
        if(status == "gameover"){
            long tScore = Convert.ToInt64(score);
            if (Settings.gameMode == "classic") {
                if (tScore >= 1000) {
                    Core.instance.reportAch("com.pridelio.fangkuai.ach14");
                }
                if (tScore >= 50000) {
                    Core.instance.reportAch("com.pridelio.fangkuai.ach16");
                }
                if (tScore >= 200000) {
                    Core.instance.reportAch("com.pridelio.fangkuai.ach18");
                }
                if (tScore >= 300000) {
                    Core.instance.reportAch("com.pridelio.fangkuai.ach20");
                }
                if (tScore >= 800000) {
                    Core.instance.reportAch("com.pridelio.fangkuai.ach22");
                }
            } else if (Settings.gameMode == "survival") {
                if (tScore >= 1000) {
                    Core.instance.reportAch("com.pridelio.fangkuai.ach15");
                }
                if (tScore >= 10000) {
                    Core.instance.reportAch("com.pridelio.fangkuai.ach17");
                }
                if (tScore >= 100000) {
                    Core.instance.reportAch("com.pridelio.fangkuai.ach19");
                }
                if (tScore >= 200000) {
                    Core.instance.reportAch("com.pridelio.fangkuai.ach21");
                }
                if (tScore >= 500000) {
                    Core.instance.reportAch("com.pridelio.fangkuai.ach23");
                }
            }
        }
        #endregion
		
        // Stars are drawn only for win, so on these statuses the middle block of the card is
        // shifted +40 on y. bgPopup, coinTotal and the button row stay where they are.
        if (status == "gameover" || status == "lose") {
            average.y += 40;
            middle.y += 40;
            bottom.y += 40;
            scoreLabel.y += 40;
            coinLabel.y += 40;
            title.y += 40;
            cutepic.y += 40;
            coinSprite.y += 40;
        }

        #region button
        FSprite buttonBg = new FSprite("img_bg_popup_4.png");
        buttonBg.y = buttonBg.height / 2 - 376;
        AddChild(buttonBg);

        HButton goto_the_road = new HButton(Functions.Localized("button_backtogame.png"));
        goto_the_road.y = buttonBg.y + 4f;
        goto_the_road.x = buttonBg.x - 4f;
        // Uses the captured status parameter. A win on the highest unlocked level (level_index
        // equal to unlockedLevel − 1) sets shouldAutoFly before returning to the map, and a lose
        // returns to the map. Any other status goes to the ranking page, through a Spinner only
        // when tutorial is "on" and HttpGetTime returns true.
        goto_the_road.SignalRelease += delegate(FButton obj) {
            if (status == "win") {
                if (Convert.ToInt16(Settings.level_index) == Convert.ToInt16(Functions.LoadData("unlockedLevel"))-1) {
                    Core.instance.shouldAutoFly = true;
                }
                Core.instance.GoToPage(new Map());
            } else if (status == "lose") {
                Core.instance.GoToPage(new Map());
            } else {
                if (PlayerPrefs.GetString("tutorial") == "on") {
                    if (Core.instance.HttpGetTime()) {
                        Core.instance.GoToPage(new Spinner("paihangbang"));
                    } else {
                        Core.instance.GoToPage(new PaiHangBang());
                    }
                } else {
                    Core.instance.GoToPage(new PaiHangBang());
                }
            }
        };
        AddChild(goto_the_road);
        #endregion

        // A zero score leaves the counter equal to its target from the first update, so Update
        // calls StopSound straight away.
        if (_score != 0) {
            FSoundManager.PlaySound("sfx_score");
        }
		
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            if (Settings.gameMode == "guanka") {
                Core.GCloadPlayerAndFriends("com.pridelio.fangkuai.road");
            } else if (Settings.gameMode == "classic") {
                Core.GCloadPlayerAndFriends("com.pridelio.fangkuai.highscore");
            } else if (Settings.gameMode == "survival") {
                Core.GCloadPlayerAndFriends("com.pridelio.fangkuai.survival");
            }
        }

        // On 9:16 screens the top bar, coin total and header popup shift +56 on y, the bottom bar
        // −56, and the button row −36.
        if (Settings.is_9x16) {
            top.y += 56f;
            lower.y -= 56f;
            coinTotal.y += 56f;
            bgPopup.y += 56f;
            buttonBg.y -= 36f;
            goto_the_road.y -= 36f;
        }
        // Subscribed last, once every label exists. Only HandleRemovedFromStage removes it, so the
        // layer must leave the stage to stop the per-frame updates.
        Futile.instance.SignalUpdate += Update;
    }
		
	private void Update() {
		// Adds one step per update until the value reaches or passes the target, then clamps an
		// overshoot back to _score. Only when the two are equal is StopSound called, once, guarded
		// by tagSoundStop.
		if (hiddenScore < _score) {
			hiddenScore += plusRateScore;
			scoreLabel.text = hiddenScore.ToString();
		} else {
			if (hiddenScore > _score) {
				hiddenScore = _score;
				scoreLabel.text = hiddenScore.ToString();
			} else {
				if (hiddenScore == _score) {
					if (!tagSoundStop) {
						tagSoundStop = true;
						FSoundManager.StopSound();
					}
				}
			}
		}

		// The coin counter follows the same step-and-clamp rule but never stops sound.
		if (hiddenCoin < _coin) {
			hiddenCoin += plusRateCoin;
			coinLabel.text = hiddenCoin.ToString();
		} else {
			if (hiddenCoin > _coin) {
				hiddenCoin = _coin;
				coinLabel.text = hiddenCoin.ToString();
			}
		}
	}

	private void HandleToMapSignalRelease(FButton obj)
	{
		// Each of these handlers unsubscribes itself first, so a repeated release on the same
		// button cannot navigate twice.
		obj.SignalRelease -= HandleToMapSignalRelease;
		// Level mode "guanka" returns to the map; every other mode goes to Intro.
		if (Settings.gameMode == "guanka") {
			Core.instance.GoToPage(new Map());
		} else {
			Core.instance.GoToPage(new Intro());
		}
	}

	private void HandleGoonSignalRelease(FButton obj)
	{
		obj.SignalRelease -= HandleGoonSignalRelease;
		// Same highest-unlocked-level check as the win branch of the constructor's button handler.
		if (Convert.ToInt16(Settings.level_index) == Convert.ToInt16(Functions.LoadData("unlockedLevel"))-1) {
			Core.instance.shouldAutoFly = true;
		}
		Core.instance.GoToPage(new Map());
	}

	private void HandleRestartSignalRelease(FButton obj)
	{
		obj.SignalRelease -= HandleRestartSignalRelease;
		// This layer leaves its container before the goals are reset and a new Game page opens.
		RemoveFromContainer();
		Functions.initGoals();
		Core.instance.GoToPage(new Game());
	}

	public override void HandleRemovedFromStage()
	{
		// Removing the Update subscription here ends the counter animation. StopSound is also
		// called in case the counter had not yet reached its target.
		Futile.instance.SignalUpdate -= Update;
		FSoundManager.StopSound();
		base.HandleRemovedFromStage();
	}
}
