/*
 * Runs a slot-machine screen: the player drags a lever sprite down, which spends a spin chance,
 * draws a weighted random reward code and credits its coins, and then the three scrolling columns
 * of avatar sprites stop on that code one after another. The constructor builds the UI. It defers
 * the depth masks, the reels and the per-frame Update hook until the button background joins a
 * render layer. Once Stop sets stopped, Update finds a matching avatar in each column in turn and
 * hands it to DoStopAnimation, whose last tween shows the reward banner and calls
 * UpdateStatusWord. When no chances remain, UpdateTimer replaces Update and shows a countdown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Spinner : FContainer, FSingleTouchableInterface{
	GameObject topCulling = new GameObject();
	GameObject bottomCulling = new GameObject();
	GameObject label = new GameObject();
	FSprite spinner;
	HLabel coin;
	public string _prev;
	FSprite[] arrows;
	/// <summary>
	/// Every key of mapping appears here at least once, so the stop search in Update can always
	/// find the drawn code on each reel; codes 2 to 5 appear twice.
	/// </summary>
	int[] rseq = new int[13] {2, 3, 4, 5, 7, 8, 9, 10, 13, 4, 2, 3, 5};//13 is 1000000, hahaha, delicious, so hard to get
	FSprite[][] avatars = new FSprite[3][];//rseq copies
	/// <summary>
	/// Slot index that Update has picked for a column to settle on; -1 means no stop animation is
	/// pending, and Update sets it back to -1 right after starting the animation so it runs only
	/// once.
	/// </summary>
	int leftTargetIndex = -1;
	int centerTargetIndex = -1;
	int rightTargetIndex = -1;
	/// <summary>
	/// Maps a reward code to its coin amount; Stop and the banner look up result here, so every
	/// code Stop can draw must be a key.
	/// </summary>
	Dictionary<int, long> mapping;
	int arrowIndex = 2;
	FSprite finger;
	public Spinner(string prev){
		mapping = new Dictionary<int, long>();
		mapping.Add(10, 500);
		mapping.Add(5, 2500);
		mapping.Add(9, 5000);
		mapping.Add(4, 10000);
		mapping.Add(8, 25000);
		mapping.Add(3, 50000);
		mapping.Add(7, 100000);
		mapping.Add(2, 250000);
		mapping.Add(13, 1000000);
		_prev = prev;
		FSprite bg = new FSprite("bg.png");
		AddChild(bg);
		FSprite bottom = new FSprite("img_ui_bottom.png");
		// Moves the bar down by half the background and back up by half its own height, so its
		// bottom edge meets the background's bottom edge.
		bottom.y -= bg.textureRect.height / 2;
		bottom.y += bottom.height / 2;
		AddChild(bottom);
		FSprite top = new FSprite("img_ui_top.png");
		top.y += bg.textureRect.height / 2;
		top.y -= top.height / 2;
		AddChild(top);
		FSprite ribbon = new FSprite("img_bg_popup_10.png");
		ribbon.y += ribbon.height / 2;
		ribbon.y += 312;
		AddChild(ribbon);
		coin = new HLabel("number_coin_big", Functions.LoadData("coin"), 10);
		coin.setAlign("right");
		coin.y = 358;
		coin.x += 190;
		AddChild(coin);
		// Read once here; with no chances there are no arrows and no tutorial finger, and
		// UpdateStatusWord switches the label to the countdown.
		int spinchance = GM.getSpinChance();
		FSprite spinnerbg = new FSprite("c_01.png");
		spinnerbg.y += spinnerbg.height / 2 - 360;
		AddChild(spinnerbg);
		if(spinchance >= 1){
			arrows = new FSprite[3];
			for(int i = 0; i < 3; i++){
				FSprite arrow = new FSprite("c_14.png");
				arrow.x = 209;
				arrow.y += (i * arrow.height);
				arrow.y += 24;
				arrow.alpha = 0.2f;
				AddChild(arrow);
				arrows[i] = arrow;
			}
		}
		spinner = new FSprite("c_03.png");
		spinner.x = 214;
		spinner.y = 136;
		AddChild(spinner);
		FSprite word = new FSprite(Functions.Localized("c_07.png"));
		word.y += word.height / 2 + 184;
		AddChild(word);
		HSysLabel hslabel = label.AddComponent<HSysLabel>();
		hslabel.anchor = TextAnchor.UpperLeft;
		hslabel.setShader(Shader.Find("SysFont/Unlit Transparent"));
		hslabel.fontSize = 20;
		label.renderer.material.renderQueue = 3002;
		label.transform.localScale = new Vector3(10, 10, 0);
		label.transform.position = new Vector3(-190, -54, -10);
		if(spinchance >= 1){
			Futile.touchManager.AddSingleTouchTarget(this);
			if(Application.systemLanguage == SystemLanguage.Chinese){
				hslabel.simpleSetText("下拉摇杆开始摇奖！");
			}else{
				hslabel.simpleSetText("Spin the hand shank!");
			}
			enableSpin = true;
		}else{
			UpdateStatusWord();
		}
		HButton back = new HButton("img_bg_popup_7.png");
		back.y += back.sprite.height / 2 - 328;
		back.x += back.sprite.width / 2 - 224;
		// Returns to the page named by prev; any other prev value leaves the button doing nothing.
		back.SignalRelease += delegate(FButton obj) {
			if(prev == "paihangbang")
				Core.instance.GoToPage(new PaiHangBang());
			else if(prev == "intro")
				Core.instance.GoToPage(new Intro());
			else if(prev == "map")
				Core.instance.GoToPage(new Map());
		};
		AddChild(back);
		HButton shop = new HButton(Functions.Localized("c_03_2.png"));
		shop.y -= 174;
		shop.SignalRelease += delegate(FButton obj) {
			Core.instance.GoToPage(new SpinnerStore(prev));
		};
		AddChild(shop);
		if(PlayerPrefs.GetString("tutorial") == "on" && spinchance >= 1){
			finger = new FSprite("finger.png");
			finger.x = spinner.x + 30;
			finger.y = spinner.y - 30;
			// Bounces the finger 120 units down and back without end until a spin or removal kills
			// the tween.
			Go.to(finger, 0.6f, new GoTweenConfig().floatProp("y", finger.y - 120).setIterations(-1, GoLoopType.PingPong));
			AddChild(finger);
		}
		/*Button*/
		FSprite buttonBg = new FSprite("img_bg_popup_4.png");
		buttonBg.y += buttonBg.height / 2 - 328;
		buttonBg.x += buttonBg.width / 2 - 112;
		AddChild(buttonBg);
		HButton buttonAni = new HButton(Functions.Localized("c_02.png"));
		buttonAni.y = buttonBg.y + 2;
		buttonAni.x = buttonBg.x;
		buttonAni.SignalRelease += delegate(FButton obj) {
			Core.instance.GoToPage(new RewardList(prev));
		};
		AddChild(buttonAni);
		// Masks, reels and the Update hook wait for this callback because SetMask needs the render
		// queue of the layer that buttonBg lands in, and Update reads avatars, which createAvatar
		// fills.
		buttonBg.HandleFRenderLayerAddedCallback = delegate {
			SetMask(buttonBg._renderLayer._gameObject.renderer.material.renderQueue);
			createAvatar();
			Futile.instance.SignalUpdate += Update;
		};
		// On tall screens the top and bottom bars, coin label and ribbon move 56 units outward.
		if(Settings.is_9x16){
			top.y += 56;
			bottom.y -= 56;
			coin.y += 56;
			ribbon.y += 56;
		}
		Futile.touchManager.AddSingleTouchTarget(this);
	}
	/// <summary>
	/// Places two HDepthMask objects with the same size, facing and render queue, one at y 392 and
	/// one at y -232.
	/// </summary>
	void SetMask(int rendererQueue){
		HDepthMask mask = topCulling.AddComponent<HDepthMask>();
		mask.width = Futile.screen.halfWidth;
		mask.height = Futile.screen.halfHeight / 2;
		mask.renderQueue = rendererQueue;
		topCulling.transform.forward = new Vector3(0, 0, -1);
		topCulling.transform.position = new Vector3(0, 392, -1);
		
		HDepthMask mask2 = bottomCulling.AddComponent<HDepthMask>();
		mask2.width = mask.width;
		mask2.height = mask.height;
		mask2.renderQueue = mask.renderQueue;
		mask2.transform.forward = mask.transform.forward;
		mask2.transform.position = new Vector3(0, -232, -1);
	}
	/// <summary>
	/// Undoes the constructor's hooks, destroys the three GameObjects created as field
	/// initializers, and stops the finger tween.
	/// </summary>
	public override void HandleRemovedFromStage(){
		Futile.touchManager.RemoveSingleTouchTarget(this);
		Futile.instance.SignalUpdate -= Update;
		Futile.instance.SignalUpdate -= UpdateTimer;
		GameObject.Destroy(topCulling);
		GameObject.Destroy(bottomCulling);
		GameObject.Destroy(label);
		if(finger != null){
			Go.killAllTweensWithTarget(finger);
		}
		base.HandleRemovedFromStage();
	}
	/// <summary>
	/// Runs after each spin's reward banner; with chances left it clears all stop flags so every
	/// column scrolls again, otherwise it swaps Update for UpdateTimer.
	/// </summary>
	void UpdateStatusWord(){
		int spinchance = GM.getSpinChance();
		if(spinchance <= 0){
			Futile.instance.SignalUpdate += UpdateTimer;
			Futile.instance.SignalUpdate -= Update;
			enableSpin = false;
		}else{
			stopped = false;
			leftStopped = false;
			centerStopped = false;
			rightStopped = false;
			if(Application.systemLanguage == SystemLanguage.Chinese){
				label.GetComponent<HSysLabel>().simpleSetText("还有" + spinchance + "次摇奖机会");
			}else{
				label.GetComponent<HSysLabel>().simpleSetText("You have " + spinchance + " spins left.");
			}
			enableSpin = true;
		}
	}
	private bool enableSpin;
	float lineSpace;
	int result;
	float[] eachYSpeed;
	void createAvatar(){
		float[] x = new float[3] {-160, -40, 80};
		eachYSpeed = new float[3] {35, 40, 25};
		FSprite t = new FSprite("nhead1n.png");
		// Half the reference height because each avatar is drawn at scale 0.5, so slots sit edge
		// to edge.
		lineSpace = t.height * 0.5f;
		int length = rseq.Length;
		for(int i = 0; i < 3; i++){
			avatars[i] = new FSprite[length];
			// Reshuffled for each column, so the three reels get different orders of the same
			// codes.
			rseq = Functions.RandomizeArray(rseq);
			for(int j = 0; j < length; j++){
				FSprite avatar = new FSprite("nhead" + rseq[j] + "n.png");
				avatar.scale = 0.5f;
				avatar.y = j * lineSpace;
				avatar.x = x[i];
				avatar.data = rseq[j];
				AddChild(avatar);
				avatars[i][j] = avatar;
			}
		}
	}
	bool stopped;
	void Stop(){
		// The range is 1 to 1000. Boundary values go to the first branch that matches, so 40 gives
		// 10, 41 gives 5, and only 1000 reaches code 13.
		int random = UnityEngine.Random.Range(1, 1001);
		if(random >= 1 && random <= 40){
			result = 10;
		}else if(random >= 40 && random <= 240){
			result = 5;
		}else if(random >= 240 && random <= 640){
			result = 9;
		}else if(random >= 640 && random <= 840){
			result = 4;
		}else if(random >= 840 && random <= 940){
			result = 8;
		}else if(random >= 940 && random <= 990){
			result = 3;
		}else if(random >= 990 && random <= 995){
			result = 7;
		}else if(random >= 995 && random <= 999){
			result = 2;
		}else{
			result = 13;//0.1% chance
		}
		// Coins are credited here, before any reel has stopped; the label only catches up in
		// DoStopAnimation.
		Core.instance.gainCoins(mapping[result].ToString());
		GM.SpendSpinChance();
		stopped = true;
		for(int i = 0; i < 3; i++){
			arrows[i].alpha = 0;
		}
		arrowIndex = 2;
	}
	bool leftStopped;
	bool centerStopped;
	bool rightStopped;
	float interval;
	/// <summary>
	/// Shifts the whole column by one offset so slot t ends at y 82 while the spacing stays the
	/// same; for example, a target at y 20 gives an offset of 62 for every sprite.
	/// </summary>
	void DoStopAnimation(int x, int t){
		float l = 82 - avatars[x][t].y;
		for(int jj = 0; jj < rseq.Length; jj++){
			int index = jj;
			Go.to(avatars[x][jj], 0.25f, new GoTweenConfig().floatProp("y", avatars[x][jj].y + l).setEaseType(GoEaseType.ExpoOut)
			      .onComplete(delegate(AbstractGoTween obj) {
				// Only the tween of the right column's target slot finishes the spin, so the
				// banner and status update happen once per spin.
				if(x == 2){
					if(index == t){
						Core.instance.Invoke(0.25f, delegate {
							Banner banner = new Banner(mapping[result].ToString());
							AddChild(banner);
						});
						Core.instance.Invoke(0.75f, delegate {
							UpdateStatusWord();
						});
						coin.text = Functions.LoadData("coin");
					}
				}
			})
			);
		}
	}
	void UpdateTimer(){
		DateTime spinTime = Convert.ToDateTime(Functions.LoadData("fakeSpinnerTime"));
		DateTime now = DateTime.Now;
		// Hours left of a four-hour wait. For example, 1 h 30 m 10 s after the saved time gives
		// countDown 2.33, hrs 2, mins 60 - 31 = 29 and secs 50.
		double countDown = 4 - now.Subtract(spinTime).TotalHours;
		int hrs = Mathf.FloorToInt((float)countDown);
		int mins = 60 - (now.Subtract(spinTime).Minutes + 1);
		int secs = 60 - now.Subtract(spinTime).Seconds;
		// Outside the 0 to 4.1 hour window, the time is rechecked through HttpGetTime. A failed
		// check goes to Intro, and a passed check with chances reloads this page.
		if(countDown <= 0 || countDown > 4.1f){
			bool ok = Core.instance.HttpGetTime();
			if(!ok)
				Core.instance.GoToPage(new Intro());
			else if(GM.getSpinChance() > 0)
				Core.instance.GoToPage(new Spinner(_prev));
		}else{
			if(Application.systemLanguage == SystemLanguage.Chinese){
				label.GetComponent<HSysLabel>().simpleSetText(hrs + "小时" + mins + "分" + secs + "秒后获得免费摇奖机会");
			}else{
				label.GetComponent<HSysLabel>().simpleSetText("Next free spin in " + hrs + ":" + mins + ":" + secs);
			}
		}
	}
	void Update(){
		// Every 16 frames, until a spin stops, the lit arrow steps from index 2 to 1 to 0 and then
		// wraps back to 2.
		if(Time.frameCount % 16 == 0 && !stopped && arrows != null){
			for(int i = 0; i < 3; i++){
				arrows[i].alpha = 0.2f;
			}
			arrows[arrowIndex].alpha = 1;
			arrowIndex--;
			if(arrowIndex == -1)
				arrowIndex = 2;
		}
		int length = rseq.Length;
		for(int x = 0; x < 3; x++){
			if(x == 0 && leftTargetIndex != -1) {
				DoStopAnimation(0, leftTargetIndex);
				leftTargetIndex = -1;
			}
			if(x == 1 && centerTargetIndex != -1) {
				DoStopAnimation(1, centerTargetIndex);
				centerTargetIndex = -1;
			}
			if(x == 2 && rightTargetIndex != -1) {
				DoStopAnimation(2, rightTargetIndex);
				rightTargetIndex = -1;
			}
			// Skips columns that have settled; the left column also needs stopped, which
			// UpdateStatusWord's reset clears together with the other flags.
			if(stopped && leftStopped && x == 0 || (centerStopped && x == 1) || (rightStopped && x == 2)) continue;
			for(int y = 0; y < length; y++){
				FSprite avatar = avatars[x][y];
				// Wraps a sprite that has scrolled to y -200 or lower back above the stack by the
				// full reel height of 13 slots.
				if(avatar.y <= -200)
					avatar.y += rseq.Length * lineSpace;
				avatar.y -= eachYSpeed[x];
				// Searches in order: the left column at once, the center column at least 0.3 s
				// after the left one stops, and the right column at least 0.6 s after the center
				// one. Each needs a sprite carrying result whose rect covers a fixed point for
				// that column.
				if(stopped){
					if(!leftStopped && x == 0){
						Rect rect1 = new Rect(avatar.x, avatar.y, avatar.width, avatar.height);
						if((int)avatar.data == result && rect1.Contains(new Vector2(-150, 0))){
							leftStopped = true;
							leftTargetIndex = y;
							interval = Time.time;
						}
					}else if(leftStopped && !centerStopped && x == 1 && Time.time - interval >= 0.3f){
						Rect rect1 = new Rect(avatar.x, avatar.y, avatar.width, avatar.height);
						if((int)avatar.data == result && rect1.Contains(new Vector2(0, 0))){
							centerStopped = true;
							centerTargetIndex = y;
							interval = Time.time;
						}
					}else if(centerStopped && !rightStopped && x == 2 && Time.time - interval >= 0.6f){
						Rect rect1 = new Rect(avatar.x, avatar.y, avatar.width, avatar.height);
						if((int)avatar.data == result && rect1.Contains(new Vector2(90, 0))){
							rightStopped = true;
							rightTargetIndex = y;
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Claims the touch only while buttons are touchable and it lands on the lever's texture.
	/// </summary>
	public bool HandleSingleTouchBegan(FTouch touch){
		if(!Futile.buttonsTouchable) return false;
		Vector2 _touch = spinner.GlobalToLocal(touch.position);
		if(spinner.textureRect.Contains(_touch)){
			return true;
		}
		return false;
	}
	public void HandleSingleTouchMoved(FTouch touch){
		// The lever follows the drag between y 136 and 15; a drag below 15 snaps it to 14, which
		// is outside the range, so later moves in the same touch are ignored.
		if(spinner.y <= 136 && spinner.y >= 15){
			if(spinner.y + touch.deltaPosition.y < 15){
				spinner.y = 14;
			}else{
				spinner.y += touch.deltaPosition.y;
			}
		}
	}
	public void HandleSingleTouchEnded(FTouch touch){
		// The lever springs back to 136 on every release, whether or not a spin starts.
		Go.to(spinner, 0.5f, new GoTweenConfig().floatProp("y", 136).setEaseType(GoEaseType.ExpoOut));
		if(!enableSpin){ 
			Popup popup = new Popup(false, "e_1.png", true, "spinner");
			popup.yes.SignalRelease += delegate(FButton obj) {
				Core.instance.GoToPage(new SpinnerStore(_prev));
			};
			AddChild(popup);
			return;
		}
		bool go = false;
		// A spin starts only if the lever was pulled to y 60 or lower; enableSpin is cleared at
		// once so a second release cannot spin again before UpdateStatusWord.
		if(spinner.y <= 60){
			go = true;
			enableSpin = false;
		}
		if(go){
			if(finger != null){
				Go.killAllTweensWithTarget(finger);
				finger.RemoveFromContainer();
				finger = null;
			}
			// Buttons stay untouchable from here on; this also blocks HandleSingleTouchBegan while
			// the reels run.
			Futile.buttonsTouchable = false;
			Stop();
		}
	}
	public void HandleSingleTouchCanceled(FTouch touch){}
}
