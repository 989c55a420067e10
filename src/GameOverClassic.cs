/*
 * Builds the end-of-round results screen. The constructor advances a saved round counter, may show
 * a popup or a review prompt, saves the score, reports score achievements, and lays out the
 * backgrounds, labels, a character grid of up to 13 slots and the navigation buttons. It then
 * subscribes Update to the per-frame signal, which counts the score and coin labels up from zero
 * toward their final values; HandleRemovedFromStage removes that subscription. Sharing captures a
 * screenshot and then checks each frame until the file exists before sharing and re-arming the
 * button.
 */
using UnityEngine;
using System;
using System.IO;

public class GameOverClassic : FContainer
{
	private HLabel scoreLabel, coinLabel;
	/// <summary>
	/// The plusRate fields are per-frame increments, the hidden fields hold the values currently
	/// displayed, and _score and _coin are the count-up targets.
	/// </summary>
	private long plusRateScore, plusRateCoin, _score, _coin, hiddenScore, hiddenCoin;
	private int _stars, plusStar;
	private FSprite[] starSprite;
	private string _status;
	private HButton share;
	/// <summary>
	/// Set once the score count-up reaches its target, so StopSound runs only once.
	/// </summary>
	private bool tagSoundStop;
	public GameOverClassic(string score, string coin, string status, int stars) : base()
	{
		// The counter is read before it is incremented. The popup appears when the stored value is
		// 2 (the third results screen), and the review prompt when that value is a multiple of 5,
		// including 0.
		int roundCount = PlayerPrefs.GetInt("roundCount");
		PlayerPrefs.SetInt("roundCount", roundCount + 1);
		if(roundCount == 2) {
			Popup v = new Popup(true, "e_3.png", true);
			AddChild(v);
		}
		if(Application.platform == RuntimePlatform.IPhonePlayer && roundCount % 5 == 0 && Functions.LoadData("reviewed") == "no") {
			Core.alertReview();
		}
		
		Settings.powerupTempList.Clear();
	    
		GM.SaveLocalScore(Convert.ToInt64(score));
		FSoundManager.PlaySound("sfx_result");
		
		// One fiftieth of the total, rounded up, so the count-up takes about 50 frames. For
		// example, score 1234 gives 25 per frame: it reaches 1250 on frame 50, and Update clamps
		// that back to 1234. A zero total gives a rate of 0.
		plusRateScore = Mathf.CeilToInt(Convert.ToInt64(score) / 50f);
		plusRateCoin = Mathf.CeilToInt(Convert.ToInt64(coin) / 50f);
		_score = Convert.ToInt64(score);
		_coin = Convert.ToInt64(coin);
		hiddenScore = 0;
		hiddenCoin = 0;
		_stars = stars;
		_status = status;
		starSprite = new FSprite[3];

		FSprite bg = new FSprite("bg.png");
		AddChild(bg);

		FSprite bottom = new FSprite("img_ui_bottom.png");
		// Moves the sprite down by half the background height and then up by half its own height,
		// so its lower edge meets the background's lower edge; the top strip mirrors this.
		bottom.y -= bg.textureRect.height/2;
		bottom.y += bottom.height/2;
		AddChild(bottom);
		
		FSprite top = new FSprite("img_ui_top.png");
		top.y += bg.textureRect.height/2;
		top.y -= top.height/2;
		AddChild(top);

		FSprite scoreCard = new FSprite("img_bg_popup_10.png");
		scoreCard.y += scoreCard.height/2 + 312;
		AddChild(scoreCard);
		
		HLabel coin1 = new HLabel("number_coin_big", Functions.LoadData("coin"));
		coin1.setAlign("right");
		coin1.y = 358f;
		coin1.x += 190;
		AddChild(coin1);
		

		FSprite coinNo_bg = new FSprite(Functions.Localized("d-e4.png"));
		coinNo_bg.y += coinNo_bg.height/2 - 232;
		AddChild(coinNo_bg);
		
		scoreLabel = new HLabel("number_jiesuan","0");
		scoreLabel.x = 228;
		scoreLabel.y = 212;
		scoreLabel.setAlign("right");
		AddChild(scoreLabel);
		
		coinLabel = new HLabel("number_jiesuan","0");
		coinLabel.x = 207;
		coinLabel.y = 164;
		coinLabel.setAlign("right");
		AddChild(coinLabel);
		
		FSprite coinNO = new FSprite("catcoin.png");
		coinNO.width = 26f;
		coinNO.height = 26f;
		coinNO.y = coinLabel.y;
		coinNO.x = coinLabel.x + 13;
		AddChild(coinNO);
		
		// The best score comes from the key for the current mode; any mode other than survival
		// reads the classic key.
		HLabel topScore = new HLabel("number_jiesuan", Functions.LoadData(Settings.gameMode == "survival" ? "survivalScore" : "classicScore"));
		topScore.x = 228;
		topScore.y = 260;
		topScore.setAlign("right");
		AddChild(topScore);


		string content = string.Empty;
		if(status == "win") {
		    content = "img_bg_popup_16.png";
		    
		} else if(status == "lose") {
		    content = "img_bg_popup_17.png";
		    
		} else if(status == "gameover") {
		    content = "img_bg_popup_14.png";
		    
		}
		content = Functions.Localized(content);
				
			
			FSprite head = new FSprite("nhead" + Functions.LoadData("selectedCharacter") + "n.png");
			head.scale = 0.7f;
			head.y = head.height/2 + 144;
			head.x -= head.width/2;
			head.x -= 88f;
			AddChild(head);
			
			
			// Paint circular players
			float initX = -218.0f;
			float initY = 54.0f;
		    int charaCount = 0;
		    for(int j = 0; j < 3; j ++) {
		        for(int i = 0; i < 5; i ++) {
		        	if(charaCount > 12) {
		        		break;
		        	}
		            // Settings.vsOrder needs at least 13 entries here.
		            int order = Settings.vsOrder[charaCount];
		            string avatarName = null;
		            // Slots up to and including the boss index show a portrait, and later slots
		            // show the lock icon. Only slots before the boss index get the overlay added
		            // below.
		            if(charaCount < Settings.classicBossIndex) {
		               avatarName = "chahead" + order + ".png";
		            } else if (charaCount == Settings.classicBossIndex) {
		                avatarName = "chahead" + order + ".png";
		            } else {
		                avatarName = "button_cha_lock.png";
		            }
		            FSprite s = new FSprite(avatarName);
		
		            s.x = initX + i * 80 * 1.37f;
		            s.y = initY - j * 80 * 1.38f;
		            s.scale = 0.9f;
		            AddChild(s);
		            if(avatarName == "button_cha_lock.png") {
		            	// The lock icon is shrunk after it is added, overriding the 0.9 scale.
		            	s.scale = 0.7f;
		            }
		            // Left side avatar are "Unlock"
		            if(charaCount < Settings.classicBossIndex) {
		                FSprite unlockAvatar = new FSprite("c_105.png");
		                unlockAvatar.x = s.x;
		                unlockAvatar.y = s.y;
		                AddChild(unlockAvatar);
		            }
		
		            charaCount++;
		        }
		    }

			
		    // Achievements are checked only for the "gameover" status, and the thresholds add up:
		    // a classic score of 60000 reports both the 1000 and the 50000 achievements.
		    if(status == "gameover") {
		    	long convertScore = Convert.ToInt64(score);
		    	if(Settings.gameMode == "classic") {
		    		if(convertScore >= 1000) {
		    			Core.instance.reportAch("com.pridelio.fangkuai.ach14");
		    		}
		    		if(convertScore >= 50000) {
		    			Core.instance.reportAch("com.pridelio.fangkuai.ach16");
		    		}	
		    		if(convertScore >= 200000) {
		    			Core.instance.reportAch("com.pridelio.fangkuai.ach18");
		    		}
		    		if(convertScore >= 300000) {
		    			Core.instance.reportAch("com.pridelio.fangkuai.ach20");
		    		}
		    		if(convertScore >= 800000) {
		    			Core.instance.reportAch("com.pridelio.fangkuai.ach22");
		    		}
		    	}
		    	if(Settings.gameMode == "survival") {
		    		if(convertScore >= 1000) {
		    			Core.instance.reportAch("com.pridelio.fangkuai.ach15");
		    		}
		    		if(convertScore >= 10000) {
		    			Core.instance.reportAch("com.pridelio.fangkuai.ach17");
		    		}	
		    		if(convertScore >= 100000) {
		    			Core.instance.reportAch("com.pridelio.fangkuai.ach19");
		    		}
		    		if(convertScore >= 200000) {
		    			Core.instance.reportAch("com.pridelio.fangkuai.ach21");
		    		}
		    		if(convertScore >= 500000) {
		    			Core.instance.reportAch("com.pridelio.fangkuai.ach23");
		    		}
		    	}
		    }
		    
		    // On Android the back button is centred on its own background. On other platforms a
		    // wider background holds the share button at x -144 and the back button at 144.
		    bool isAndroid = Application.platform == RuntimePlatform.Android;
		    FSprite backBg = null;
		    if(isAndroid) {
				backBg = new FSprite("img_bg_popup_4.png");
			    backBg.y += backBg.height/2 - 376;
			    AddChild(backBg);
		    } else {
		    	backBg = new FSprite("e_7.png");
		    	backBg.y += backBg.height/2 - 376;
		    	AddChild(backBg);
		    	
		    	share = new HButton(Functions.Localized("c_109.png"));
		    	share.y = backBg.y + 4;
		    	share.x = -144;
		    	share.SignalRelease += HandleShareSignalRelease;
		    	AddChild(share);
		    }


		    HButton back = new HButton(Functions.Localized("button_backtogame.png"));
		    back.y += back.sprite.height/2 - 362;
		    back.x = isAndroid ? 0 : 144;
		    // When the tutorial is "on" and at least one spin is available, a progress indicator
		    // shows. After 0.1 s the page goes to Spinner if HttpGetTime returns true and to
		    // PaiHangBang otherwise. All other cases go straight to PaiHangBang.
		    back.SignalRelease +=  delegate(FButton obj) {
		        
				if(PlayerPrefs.GetString("tutorial") == "on") {
					int spinChance = GM.getSpinChance();
					if(spinChance >= 1) {
						Core.showMBProgress("Connecting to Server ...");
						Core.instance.DelayToExecute(0.1f, () => {
							if(Core.instance.HttpGetTime()) {
								Core.instance.GoToPage(new Spinner("paihangbang"));
							} else {
								Core.instance.GoToPage(new PaiHangBang());
							}
							Core.closeMBProgress();
						});
					} else {
						Core.instance.GoToPage(new PaiHangBang());
					}
				}
				else {
					Core.instance.GoToPage(new PaiHangBang());
				}
		    };
		    AddChild(back);

			
		    if(_score != 0)
		    	FSoundManager.PlaySound("sfx_score");
			
			Debug.Log("Point 1");

		    if(Application.platform == RuntimePlatform.IPhonePlayer) {
		    	if(Settings.gameMode == "guanka")
					Core.GCloadPlayerAndFriends("com.pridelio.fangkuai.road");
		    	if(Settings.gameMode == "classic")
					Core.GCloadPlayerAndFriends("com.pridelio.fangkuai.highscore");
				if(Settings.gameMode == "survival")
					Core.GCloadPlayerAndFriends("com.pridelio.fangkuai.survival");
		    }

        	// On tall screens the top items move up 56 and the bottom items move down 36. The
        	// share button does not exist on Android, hence the null check.
        	if(Settings.is_9x16) {
		        top.y += 56;
				bottom.y -= 56;
				coin1.y += 56;
				scoreCard.y += 56;
				backBg.y -= 36;
				back.y -= 36;
				if(share != null)
					share.y -= 36;
			}

			Futile.instance.SignalUpdate += Update;

	}
	
	/// <summary>
	/// The old screenshot is deleted so the existence check in UpdateForCheckFile only succeeds for
	/// the new capture. The handler is detached so repeated presses are ignored until sharing
	/// finishes.
	/// </summary>
	void HandleShareSignalRelease(FButton obj) {
		if(File.Exists(Application.persistentDataPath + "/Screenshot.png")) {
			File.Delete(Application.persistentDataPath + "/Screenshot.png");
		}
		Core.showMBProgress("Connecting ...");
		Application.CaptureScreenshot("/Screenshot.png");

		share.SignalRelease -= HandleShareSignalRelease;
		Futile.instance.SignalUpdate += UpdateForCheckFile;
	}

	/// <summary>
	/// Runs every frame until the file appears. It then unsubscribes, and after 0.1 s closes the
	/// progress indicator, shares the coin total and re-attaches the share handler.
	/// </summary>
	void UpdateForCheckFile()
	{
		if(File.Exists(Application.persistentDataPath + "/Screenshot.png")) {
			Futile.instance.SignalUpdate -= UpdateForCheckFile;
			
			Core.instance.DelayToExecute(0.1f, () => {
				Core.closeMBProgress();
				Core.SinaShareResult(_coin.ToString());
				share.SignalRelease += HandleShareSignalRelease;
			});
		}
	}

	
	public void disableShareButton() {
		share.SignalRelease -= HandleShareSignalRelease;
	}

	/// <summary>
	/// For the score, a value below the target steps up, an overshoot is clamped to the target, and
	/// once equal the sound stops a single time. The coin value follows the same steps without the
	/// sound.
	/// </summary>
	void Update() {
		if(hiddenScore < _score) {
			hiddenScore += plusRateScore;
			scoreLabel.text = hiddenScore.ToString();
		}
		else if(hiddenScore > _score) {
			hiddenScore = _score;
			scoreLabel.text = hiddenScore.ToString();
		}
		else if(hiddenScore == _score && !tagSoundStop) {
			tagSoundStop = true;
			FSoundManager.StopSound();
		}
		if(hiddenCoin < _coin) {
			hiddenCoin += plusRateCoin;
			coinLabel.text = hiddenCoin.ToString();
		}
		else if(hiddenCoin > _coin) {
			hiddenCoin = _coin;
			coinLabel.text = hiddenCoin.ToString();
		}
	}
	
	/// <summary>
	/// Update is detached so the labels stop changing after removal, and the sound is stopped in
	/// case the count-up was still running.
	/// </summary>
	public override void HandleRemovedFromStage()
	{
		Futile.instance.SignalUpdate -= Update;
		FSoundManager.StopSound();
		base.HandleRemovedFromStage();
	}
}
