/*
 * Builds the title page and routes from it into play. The constructor loads the game config, hides
 * two fire particle objects, and starts the theme music only when no clip or a different clip is
 * playing. It then lays out the background, the logo, the mode buttons and a bottom row of store,
 * setup, spinner and more-games buttons. When the tutorial preference is "off", three mode buttons
 * set Settings.gameMode and lead to character selection, Map or PaiHangBang, sometimes by way of
 * the nested DailyRewards overlay; otherwise a single start icon goes to character selection in
 * classic mode. While daily is non-null, the handlers that check it return early. Update is hooked
 * to Futile's update signal in the constructor and unhooked on removal.
 */
using System;
using System.Globalization;
using UnityEngine;

public class Intro : FContainer
{
	private FSprite arrowLeft;
	private FSprite arrowRight;
	private FSprite logo;
	private DailyRewards daily;

	public Intro()
	{
		Functions.InitGameConfig();
		
		//隐藏连连
		Core.instance.particle_fireL.SetActive(false);
		Core.instance.particle_fireR.SetActive(false);

		if((FSoundManager._currentMusicClip == null) || (FSoundManager._currentMusicClip.name != "theme_logo"))
		{
			FSoundManager.PlayMusic("theme_logo", 1f, false);
		}

		FSprite bg = new FSprite("bg.png");
		bg.scale = Settings.spriteScale;
		AddChild(bg);
	
		FSprite bottom = new FSprite("img_ui_bottom.png");
		// height is read before scale is set, so these offsets multiply by spriteScale by hand.
		bottom.y -= bg.textureRect.height / 2 * Settings.spriteScale;
		bottom.y += bottom.height / 2 * Settings.spriteScale;
		bottom.scale = Settings.spriteScale;
		
		AddChild(bottom);
		
		FSprite copyright = new FSprite("img_copyright.png");
		copyright.scale = Settings.spriteScale;
		copyright.y = bottom.y + 6 * Settings.spriteScale;

		AddChild(copyright);
		
		FSprite topLine = new FSprite("img_ui_top.png");
		topLine.y += bg.textureRect.height / 2 * Settings.spriteScale;
		topLine.y -= topLine.height / 2 * Settings.spriteScale;
		topLine.scale = Settings.spriteScale;
		AddChild(topLine);
		
		logo = new FSprite(Functions.Localized("img_logo.png"));
		logo.scale = Settings.spriteScale;
		// The logo sits one and a half top-bar heights below the top bar's centre.
		logo.y = topLine.y - topLine.height * 1.5f;
		logo.shader = FShader.lightSweep;
		
		AddChild(logo);
		
		HButton sina = null;
		HButton gameCenter = null;
		
		// These two buttons are created only off Android; the 9x16 block below null-checks them
		// for that reason.
		if(Application.platform != RuntimePlatform.Android) 
		{
			sina = new HButton("button_weibo.png");
			sina.scale = Settings.spriteScale;
			// Scales the logo's distance from the centre; a logo at y 300 puts these buttons at
			// 435.
			sina.y = logo.y * 1.45f;
			sina.x += 180 * Settings.spriteScale;
			
			sina.SignalRelease += delegate(FButton obj) {
				
				if(daily != null)
					return;
				
				Core.SinaShare();
			};
			
			AddChild(sina);
			
			gameCenter = new HButton("button_gamecenter.png");
			gameCenter.scale = Settings.spriteScale;
			gameCenter.y = sina.y;
			gameCenter.x += 266 * Settings.spriteScale;
			
			gameCenter.SignalRelease += delegate(FButton obj) {
				
				if(daily != null)
					return;
				
				Core.GCshowLeaderboard("com.pridelio.fangkuai.survival");
			};
			
			AddChild(gameCenter);
		}
		
		// Any value other than "off" shows the single tutorial start icon instead of the mode
		// menu.
		if(PlayerPrefs.GetString("tutorial") == "off")
		{
			FButton guanka = new FButton(Functions.Localized("button_stage.png"));
			
			// Stacked from top to bottom, with h as each button's height: classical at +h/2,
			// survival at -h/2 - 10, guanka at -1.5h - 20.
			guanka.y -= guanka.sprite.height / 2;
			guanka.y -= guanka.sprite.height;
			guanka.y -= 20;
			guanka.data = "guanka";
			// Each mode button gets its own shader instance, so the release flash on one button
			// does not light up the others.
			guanka.sprite.shader = new FShader("pureWhite", Shader.Find("My/PureWhiteWithBlackBlind"), FShader.nextShaderIndex++);

			guanka.SignalRelease += HandleSelectLevelSignalRelease;
			guanka.SignalPress += SelectingButtonPress;
			
			AddChild(guanka);
			
			FButton classical = new FButton(Functions.Localized("button_classical1.png"));

			classical.data = "classic";
			classical.y -= classical.sprite.height / 2;
			classical.y += classical.sprite.height;
			classical.sprite.shader = new FShader("pureWhite", Shader.Find("My/PureWhiteWithBlackBlind"), FShader.nextShaderIndex++);

			classical.SignalPress += SelectingButtonPress;
			classical.SignalRelease += HandleSelectLevelSignalRelease;
			AddChild(classical);
			
			FButton survival = new FButton(Functions.Localized("button_timing1.png"));
			
			survival.y -= survival.sprite.height / 2;
			survival.data = "survival";
			survival.sprite.shader = new FShader("pureWhite", Shader.Find("My/PureWhiteWithBlackBlind"), FShader.nextShaderIndex++);
			survival.SignalRelease += HandleSelectLevelSignalRelease;
			survival.SignalPress += SelectingButtonPress;
			survival.y -= 10;
			AddChild(survival);
			
			arrowLeft = new FSprite("img_startarrow_left.png");
			AddChild(arrowLeft);
			
			arrowRight = new FSprite("img_startarrow_right.png");
			AddChild(arrowRight);

			if(Settings.is_9x16)
			{
				classical.y -= 8;
				survival.y -= 10;
				guanka.y -= 12;
			}

			// The arrows first frame the button of the saved mode; an unmatched mode leaves them
			// at the origin.
			if(Settings.gameMode == "guanka")
			{
				setArrows(guanka);
			}
			else if(Settings.gameMode == "classic")
			{
				setArrows(classical);
			}
			else if(Settings.gameMode == "survival")
			{
				setArrows(survival);
			}
			
			// When the saved showAD flag is "true", a full-screen ad is requested after 1 second.
			if(Functions.LoadData("showAD") == "true")
			{
				Core.instance.Invoke(1, delegate() {
					Core.showFullScreenAD();
				});
			}
		}
		else
		{
			FSprite iStart = new FSprite("icon_2.png");

			iStart.y = iStart.height / 2 - 204;

			AddChild(iStart);

			FButton classical = new FButton("icon_1.png");

			classical.y = iStart.y;
			
			// On release the icon returns to its normal image; a press swaps in icon_3 and a
			// release outside restores icon_2.
			classical.SignalRelease += delegate(FButton obj) {

				FSoundManager.PlaySound("sfx_start");
				
				iStart.SetElementByName("icon_2.png");
				Settings.gameMode = "classic";
				Core.instance.GoToPage(new CharacterSelecting(null));
			};
			
			classical.SignalPress += delegate(FButton obj) {
				iStart.SetElementByName("icon_3.png");
			};
			
			classical.SignalReleaseOutside += delegate(FButton obj) {
				iStart.SetElementByName("icon_2.png");
			};
			
			
			AddChild(classical);
			
			// Raised so the icon draws above the button that receives the touches.
			iStart.MoveToTop();
		}

		FSprite zhong = new FSprite(Settings.is_9x16 ? "img_bg_index_ip5.png" : "img_bg_index.png");
		zhong.scale = Settings.spriteScale;
		zhong.y -= 326 * Settings.spriteScale;
		AddChild(zhong);

		bottom.MoveToTop();
		copyright.MoveToTop();
		
		HButton store = new HButton("button_store.png", "button_store.png", null);
		store.scale = Settings.spriteScale;
		// The bottom row sits at bottom.y + 0.625 × bottom.height, with x positions -192 (setup),
		// -64 (store), 64 (spinner) and 192 (more games).
		store.y = bottom.y + bottom.height / 2 * 1.25f;
		store.x = -1 * 64;
		
		store.data = "store";
		
		store.SignalRelease += HandleButtonRelease;
		
		AddChild(store);
		
		HButton setup = new HButton("button_setup.png", "button_setup.png", null);
		setup.x = store.x;
		setup.x -= 128;
		setup.y = store.y;
		setup.data = "setup";
		
		setup.SignalRelease += HandleButtonRelease;
		
		AddChild(setup);

		HButton zhuanpan = new HButton("button_zhuanpan.png", "button_zhuanpan.png", null);
		zhuanpan.y = store.y;
		zhuanpan.data = "spinner";
		zhuanpan.x = 64;

		zhuanpan.SignalRelease += delegate(FButton obj) {
			
			// The time request runs 0.1 s later inside the delayed callback. A failure adds a
			// popup and stays on this page, success opens Spinner, and the progress indicator is
			// closed either way.
			Core.showMBProgress("Connecting to Server ...");
			
			Core.instance.DelayToExecute(0.1f, delegate() {
				
				if(!Core.instance.HttpGetTime())
				{
					Popup popup = new Popup(true, "c_13.png", true);

					AddChild(popup);

					Debug.Log("No connection");
				}
				else
				{
					Core.instance.GoToPage(new Spinner("intro"));
				}

				Core.closeMBProgress();
			});
		};
		
		AddChild(zhuanpan);

		HButton moregame = new HButton("button_moregame.png", "button_moregame.png", null);
		moregame.y = store.y;
		moregame.x = zhuanpan.x;
		moregame.x += 128;
		
		moregame.data = "moregame";
		
		moregame.SignalRelease += HandleButtonRelease;
		
		AddChild(moregame);

		// Moves the top and bottom edges and the bottom row 56 units (scaled) further out for the
		// taller screen.
		if(Settings.is_9x16)
		{
			bottom.y -= 56 * Settings.spriteScale;
			topLine.y += 56 * Settings.spriteScale;

			if(sina != null)
				sina.y += 56 * Settings.spriteScale;

			if(gameCenter != null)
				gameCenter.y += 56 * Settings.spriteScale;

			copyright.y -= 56 * Settings.spriteScale;
			store.y -= 56 * Settings.spriteScale;
			setup.y -= 56 * Settings.spriteScale;
			zhuanpan.y -= 56 * Settings.spriteScale;
			moregame.y -= 56 * Settings.spriteScale;
			zhong.y -= 56 * Settings.spriteScale;
		}

		Futile.instance.SignalUpdate += Update;	
	}

	void doLogoAnimation (AbstractGoTween tween, float delay)
	{
		// Sets shaderValue to 1 and tweens it to -1 over 5 s; on completion the method calls
		// itself with a 0.1 s delay, so the sweep repeats until the logo's tweens are killed.
		logo.shaderValue = 1;
		Go.to (logo, 5f, new GoTweenConfig().setDelay(delay).floatProp("shaderValue", -1).setEaseType(GoEaseType.CircOut).onComplete(delegate(AbstractGoTween a) {
			doLogoAnimation(a, 0.1f);
		}));
	}

	private void Update()
	{
		// On Android the back key calls a static exit method on a Java class.
		if(Input.GetKeyDown(KeyCode.Escape) && Application.platform == RuntimePlatform.Android)
		{
			using(AndroidJavaClass jc = new AndroidJavaClass("com.pridelio.fangkuai.Functions")) {
				jc.CallStatic("exit");
			}
		}

	}
	
	private void HandleLockedPress(FButton obj)
	{
		if(daily != null)
			return;
		
		if((string)obj.data == "classic")
		{
			Popup p = new Popup(true, "text_classmodeunlock.png", true);

			p.scale = Settings.spriteScale;
			AddChild(p);
		}
		else
		{
			Popup p = new Popup(true, "text_timemodeunlock.png", true);
			p.scale = Settings.spriteScale;
			AddChild(p);
		}
	}
	
	/// <summary>
	/// The stage button gets arrows 1.15 times wider apart; for a 400-wide button at scale 1, the
	/// arrows sit at ±230 instead of ±200.
	/// </summary>
	private void setArrows(FButton obj)
	{
		if((string)obj.data == "guanka")
		{
			arrowLeft.x = 0 - obj.sprite.width * 1.15f  * Settings.spriteScale / 2;
			arrowLeft.y = obj.y;
			arrowRight.x = 0 + obj.sprite.width * 1.15f * Settings.spriteScale / 2;
			arrowRight.y = obj.y;
		}
		else
		{
			arrowLeft.x = 0 - obj.sprite.width * Settings.spriteScale / 2;
			arrowLeft.y = obj.y;
			arrowRight.x = 0 + obj.sprite.width * Settings.spriteScale / 2;
			arrowRight.y = obj.y;
		}
	}
	
	private void SelectingButtonPress(FButton obj)
	{
		if(daily != null)
			return;
		
		setArrows(obj);
	}
	
	private void SelectingButtonReleaseOutside(FButton obj)
	{
		if(daily != null)
			return;
		
		obj.scale = Settings.spriteScale;
	}
	
	
	private void HandleSelectLevelSignalRelease(FButton obj)
	{
		// The mode is recorded before the overlay check, so DailyRewards' delayed routing uses the
		// mode of the button that opened it.
		Settings.gameMode = (string)obj.data;
		
		if(daily != null)
			return;
		
		// When daily rewards are due, the overlay is shown and does the routing itself once its
		// reward is collected.
		if(Core.instance.shouldShowDailyRewards)
		{
			Go.killAllTweensWithTarget(logo);
			
			daily = new DailyRewards();
			
			daily.scale = Settings.spriteScale;


			AddChild(daily);
		}
		else
		{
			// Disables every direct child whose exact type is FButton or HButton, blocking taps
			// during the 0.25 s transition.
			for(int i = 0; i < GetChildCount(); i ++)
			{
				if(GetChildAt(i).GetType() == typeof(FButton) || GetChildAt(i).GetType() == typeof(HButton))
				{
					FButton f = (FButton)GetChildAt(i);
					
					f.isEnable = false;
				}
			}
			
			// Detached and flashed: shaderValue jumps to 1 with an 8% enlargement, then tweens
			// back to 0 over 0.25 s.
			obj.SignalRelease -= HandleSelectLevelSignalRelease;
			obj.sprite.shaderValue = 1;
			obj.scale = obj.scale * 1.08f;
			
			Core.instance.Invoke(0.2f, delegate () {
				
				Go.killAllTweensWithTarget(logo);
				
			});
			
			FSoundManager.PlaySound("sfx_start");
			
			
			Go.to(obj.sprite, 0.25f, new GoTweenConfig().floatProp("shaderValue", 0));
			
			Core.instance.DelayToExecute(0.25f, delegate() {
				
				// With no character chosen yet, the player goes to character selection with null,
				// so its back button returns here.
				if(Functions.LoadData("selectedCharacter") == "0")
				{
					Core.instance.GoToPage(new CharacterSelecting(null));
				}
				else
				{
					if(Settings.gameMode == "guanka")
					{
						Core.instance.GoToPage(new Map());
					}
					else
					{
						Core.instance.GoToPage(new PaiHangBang());
					}
				}
				
				return;
			});
		}
	}
	
	private void HandleButtonRelease(FButton obj)
	{
		// "top" only detaches the handler. "setup" detaches it and opens Setup. "moregame" acts
		// only on iPhone and Android. "store" opens the Mall without detaching.
		string name = (string)obj.data;
		
		if(daily != null)
			return;
		
		if(name == "top")
		{
			obj.SignalRelease -= HandleButtonRelease;
		}
		else if(name == "setup")
		{
			
			obj.SignalRelease -= HandleButtonRelease;
			Core.instance.GoToPage(new Setup("intro"));
		}
		else if(name == "moregame")
		{
			if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
				Core.showMoreGames();
				
				return;
			}
			else if(Application.platform == RuntimePlatform.Android)
			{
				Application.OpenURL("http://b.pridelio.example/google_play");

				return;
			}
		}
		else if(name == "store")
		{
			Core.instance.GoToPage(new Mall("intro"));
			return;
		}
		
		return;
	}
	
	public override void HandleRemovedFromStage ()
	{
		Go.killAllTweensWithTarget(logo);
		Futile.instance.SignalUpdate -= Update;
		base.HandleRemovedFromStage ();
	}
	
	/// <summary>
	/// Daily reward overlay: shows seven day rows, credits 1000 coins per day count, advances the
	/// saved count and routes onward after 0.5 s.
	/// </summary>
	class DailyRewards : FContainer
	{		
		FSprite[] dailySprites;
		
		protected int dailyCount;
		
		protected HLabel coin;
		
		public DailyRewards()
		{
			FSprite bg = new FSprite("bg.png");
			
			bg.shader = FShader.halfBlack;
			
			AddChild(bg);
			
			// Eight slots so that indexes 1 to 7 match day numbers; slot 0 is left empty.
			dailySprites = new FSprite[8];
			
			FSprite bg2 = new FSprite("img_bg_1.png");
			
			AddChild(bg2);
			
			// Days before dailyCount get a tick and the c image, the current day gets the b image,
			// and later days keep the a image; with a count of 3, days 1–2 are ticked, day 3 shows
			// b and days 4–7 show a.
			dailyCount = Convert.ToInt16(Functions.LoadData("dailyCount"));
			
			for(var i = 1; i <= 7; i++)
			{
				dailySprites[i] = new FSprite(Functions.Localized("text_collect_a" + i + ".png"));
				// y = 260 - (i - 1) * 80, so day 1 sits at 260 and day 7 at -220.
				dailySprites[i].y -= (i - 1) * 80 - 260;
				dailySprites[i].x -= 130;
				AddChild(dailySprites[i]);
			}
			
			for(var i = 1; i <= dailyCount; i++)
			{
				string c;
				
				if(i == dailyCount)
				{
					c = Functions.Localized("text_collect_b" + i + ".png");
				}
				else
				{
					FSprite done = new FSprite("img_goaldone.png");
					done.y = dailySprites[i].y;
					done.x = 150;
					AddChild(done);
					
					c = Functions.Localized("text_collect_c" + i + ".png");
				}
				
				dailySprites[i].SetElementByName(c);
			}
			
			HButton get = new HButton(Functions.Localized("button_everyday.png"));
			
			get.y -= bg2.height / 2 - 106;
			get.SignalRelease += HandleGetRewardSignalRelease;
			
			AddChild(get);
			
			coin = new HLabel("number_coin_big", Functions.LoadData("coin"));
			coin.setAlign("right");
			coin.y = 358;
			coin.x += 130;
			AddChild(coin);
		}
		
		private void HandleGetRewardSignalRelease(FButton obj)
		{
			obj.SignalRelease -= HandleGetRewardSignalRelease;
			
			Core.instance.shouldShowDailyRewards = false;
			
			FSprite collect = new FSprite("img_collect.png");
			collect.y = dailySprites[dailyCount].y;
			collect.x = 150;
			AddChild(collect);
			
			// The reward is 1000 times the day number, so day 7 pays 7000; the saved count then
			// wraps from 7 back to "1".
			int addCoin = dailyCount * 1000;
			
			long c = Convert.ToInt64(Functions.LoadData("coin"));
			
			string newCoin = (c + addCoin).ToString();
			
			Functions.SaveData("coin", newCoin);
			
			Functions.SaveData("dailyCount", dailyCount < 7 ? (dailyCount + 1).ToString() : "1");
			
			// The stored start date is parsed with the invariant culture and rebuilt as
			// month/day/year from Core's current date, keeping the old hour, minute and second,
			// all without zero padding.
			DateTime startDate = Convert.ToDateTime(Functions.LoadData("startDate"), CultureInfo.InvariantCulture);
			
			DateTime now = Core.instance.now;
			
			string newStartDate = now.Month + "/" + now.Day + "/" + now.Year + " " + startDate.Hour + ":" + startDate.Minute + ":" + startDate.Second;
			
			Functions.SaveData("startDate", newStartDate);
			
			coin.text = newCoin;
			
			// Routes like Intro's mode buttons do, after a 0.5 s pause that leaves the updated
			// coin total visible.
			Core.instance.DelayToExecute(0.5f, delegate() {
				
				if(Functions.LoadData("selectedCharacter") == "0")
				{
					Core.instance.GoToPage(new CharacterSelecting(null));
				}
				else
				{
					if(Settings.gameMode == "guanka")
					{
						Core.instance.GoToPage(new Map());
					}
					else {
						Core.instance.GoToPage(new PaiHangBang());
					}
				}
				
				return;
			});
		}
	}
}
