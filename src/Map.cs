/*
 * Builds the level-select page: a vertically scrolling BigMap of stage buttons laid along the
 * "route" spline, a top bar with the stage number and an energy counter, and a bottom row of
 * navigation buttons. Energy is kept in storage under "energy" and "energyTime"; the constructor
 * catches up on gained points once, then Map.Update runs a 30-minute countdown per point until the
 * cap of 5. BigMap handles drag, inertia and rubber-band limits itself and writes the row in view
 * back into Map.stageNumber and Settings.mapStage, so Core.instance.page must be the Map while it
 * runs. Tapping a level can fly a marker along the route before the Start panel opens, and the
 * scroll offset is kept across visits through Settings.mapY.
 */
using System;

using System.Collections.Generic;




using UnityEngine;







public class Map : FContainer
{
	
	/// <summary>
	/// Public because BigMap.Update rewrites it with the row currently in view.
	/// </summary>
	public HLabel stageNumber;
	/// <summary>
	/// Public so the Start panel's "no" button can register it as a touch target again.
	/// </summary>
	public BigMap bigmap;
	
	/// <summary>
	/// Countdown labels exist only when energy is below 5 and not infinite; Update is subscribed
	/// only in that case.
	/// </summary>
	HLabel _min,_sec;
	
	FSprite maohao,full;
	
	HLabel jingli;
	
	public Map ()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			Core.sendTracker("mapScene");
		}
		
		
	// Starts "a1" only when no clip or a different clip is playing, so returning here does not
	// restart the track.
	if (FSoundManager._currentMusicClip == null || FSoundManager._currentMusicClip.name != "a1") {
			FSoundManager.PlayMusic("a1" );
		}
	
		Futile.atlasManager.LoadAtlas("Images/map1");
		Futile.atlasManager.LoadAtlas("Images/map2");
		
		FSprite bg = new FSprite("bg.png");
		bg.scale = Settings.spriteScale;
		AddChild(bg);
		
		bigmap = new BigMap();
		bigmap.scale = Settings.spriteScale;
		AddChild(bigmap);
		
		
		FSprite bottom = new FSprite("img_ui_bottom.png");
		// Moves down half the background height, then up half its own height, so the bar's lower
		// edge meets the background's lower edge.
		bottom.y -= bg.textureRect.height / 2 * Settings.spriteScale;
		bottom.y += bottom.height / 2 * Settings.spriteScale;
		bottom.scale = Settings.spriteScale;
		AddChild(bottom);
		
		
		FSprite topTop = new FSprite("img_ui_top.png");
		topTop.y += bg.textureRect.height / 2 * Settings.spriteScale;
		topTop.y -= topTop.height / 2 * Settings.spriteScale;
		topTop.scale = Settings.spriteScale;
		AddChild(topTop);
		
		
		FSprite stageText = new FSprite("text_stage.png");
		stageText.y = topTop.y - topTop.height / 2 - 40;
		stageText.x += 180;
		stageText.scale = 0.8f;
		
		AddChild(stageText);
		
		stageNumber = new HLabel("number_stage_top",Settings.mapStage.ToString());
		stageNumber.scale = 0.8f;
		stageNumber.y = stageText.y;
		stageNumber.x = stageText.x + stageText.width / 2 ;
		
		AddChild(stageNumber);
		
		HButton button_jingli  = new HButton("bg_jingli.png");
		button_jingli.y = topTop.y - topTop.height / 2 - 30;
		button_jingli.x = -Futile.screen.halfWidth + button_jingli.sprite.width * Settings.spriteScale / 1.75f;
		button_jingli.SignalRelease += HandleButtonSignalRelease;
		button_jingli.data = "store";
		// Shifted before the energy label, full marker and countdown copy this y, so on 9x16
		// screens they all move with it.
		if (Settings.is_9x16) {
			button_jingli.y += 56 * Settings.spriteScale;	
		}
		AddChild(button_jingli);
		
		
		// Catch-up: each unit counted by getGainedEnegry adds one point, stopping at 5. Example:
		// energy 3 and a count of 4 gives 4, then 5, then a break with i = 2, and since the result
		// is 5, energyTime is deleted.
		int eng = System.Convert.ToInt16(Functions.LoadData("energy"));
		int engFixed = eng;
		int min=Core.instance.getGainedEnegry();
		
		// Declared outside the loop because afterwards i is the number of points actually granted,
		// which sets how far energyTime advances.
		int i=0;
		// Above the cap any pending gain is discarded and the timer cleared.
		if (min!=0 && eng>5){
			min=0;
			Functions.deleteData("energyTime");
		}
		
		for (i=0;i<min;i++){
			if (engFixed<5){
				engFixed++;	
			}else{
				break;	
			}
		}
	
		if (eng!=engFixed){
			eng=engFixed;
			Functions.SaveData("energy",eng.ToString());
			if (eng>=5){
				Functions.deleteData("energyTime");	
			}else{
				string energyTime = Functions.LoadData("energyTime");
				// Advances the stored period start by 30 minutes per granted point instead of
				// resetting it to now, keeping partial progress. Example: energy 2 with a count of
				// 2 becomes 4 and energyTime moves 60 minutes.
				int offsetM = i*30;
				
				DateTime lastTime = System.Convert.ToDateTime(energyTime);
				DateTime curTime = lastTime.AddMinutes(offsetM);
				Functions.SaveData("energyTime", curTime.ToString());
			}	
		}
		
		// Reloaded from storage so the label shows the value after catch-up.
		jingli = new HLabel("number_stage",Functions.LoadData("energy"));
		jingli.scale = Settings.spriteScale;
		jingli.y = button_jingli.y;
		jingli.setAlign("center");
		jingli.x = button_jingli.x - 55*Settings.spriteScale;
		AddChild(jingli);
		
		
		full = new FSprite("img_full.png");
		full.scale = Settings.spriteScale;
		full.y = button_jingli.y;
		full.x = button_jingli.x;
		full.isVisible = false;
		AddChild(full);
		
		
		int infinite = System.Convert.ToInt16( Functions.LoadData("item-6"));
		// At 5 or more, or with item-6 set to 1, the full marker shows and no countdown runs; with
		// item-6 the number is replaced by the max sprite.
		if (eng>=5 || infinite==1){
			full.isVisible = true;
			
			if (infinite==1){
				FSprite max  = new FSprite("max.png");
				max.scale = Settings.spriteScale;
				max.x = jingli.x;
				max.y =  jingli.y;
				AddChild(max);
				
				jingli.RemoveFromContainer();
				
			}
		}else{
			
					
			maohao = new FSprite("img_maohao.png");
			maohao.scale = Settings.spriteScale * 0.8f;
			maohao.y = button_jingli.y - 10 * Settings.spriteScale  ;
			maohao.x = button_jingli.x +24* Settings.spriteScale ;
			AddChild(maohao);
			
			// Placeholder text; the first Update call overwrites it.
			_min = new HLabel("number_goal","20");
			_min.setAlign("right");
			
			_min.scale = Settings.spriteScale;
			_min.y = maohao.y;
			_min.x = maohao.x-8 * Settings.spriteScale ;
			AddChild(_min);
			
			_sec = new HLabel("number_goal","20");
			
			
			_sec.scale = Settings.spriteScale;
			_sec.y = _min.y;
			_sec.x = maohao.x+8* Settings.spriteScale ;
			AddChild(_sec);
			
			
			// Removed again by Update when energy reaches 5, or by HandleRemovedFromStage.
			Futile.instance.SignalUpdate += Update;
			
			
		}
		
		
		FSprite logo = new FSprite(Settings.is_9x16?"img_bg_index_ip5.png":"img_bg_index.png");
		logo.scale = Settings.spriteScale;
		logo.y -= 326*Settings.spriteScale;

		AddChild(logo);
		
		
		// Draws the bottom bar above the logo and the map added earlier, so the map scrolls
		// beneath it.
		bottom.MoveToTop();
		
		
		HButton button_shop  = new HButton("button_store.png","button_store.png",null);
		button_shop.scale = Settings.spriteScale;
		button_shop.y = bottom.y + bottom.height / 2 * 1.25f;
			
		button_shop.x -= 64 * Settings.spriteScale;
		
		
		button_shop.data = "store";
		button_shop.SignalRelease += HandleButtonSignalRelease;
		AddChild(button_shop);
		
		HButton button_roulette  = new HButton("button_zhuanpan.png","button_zhuanpan.png",null);
		button_roulette.scale = Settings.spriteScale;
		
		button_roulette.x += 64 * Settings.spriteScale;
		button_roulette.y = button_shop.y;
		button_roulette.data = "setup";
		
		
		// After a 0.1 s delay, HttpGetTime is checked; on false a Popup is added to this page and
		// navigation stops, otherwise the Spinner page opens and the progress overlay closes.
		button_roulette.SignalRelease += (obj)=>{
			
			Core.showMBProgress("Connecting to Server ...");
				//https checking
			Core.instance.DelayToExecute(0.1f,()=>{
				if (!Core.instance.HttpGetTime()){
					Popup popup = new Popup(true,"c_13.png",true);
					AddChild(popup);
					Debug.Log("No connection");
					return;
				}
				Core.instance.GoToPage(new Spinner("map"));
				Core.closeMBProgress();
			});
			
		};
		
		AddChild(button_roulette);
		
		
		HButton button_back  = new HButton("button_back.png","button_back.png",null);
		button_back.scale = Settings.spriteScale;
		button_back.y = button_shop.y;
		button_back.x = button_shop.x;
		button_back.x -=128 * Settings.spriteScale;
		
		button_back.data = "back";
		button_back.SignalRelease += HandleButtonSignalRelease;
		
		AddChild(button_back);
		
		HButton button_selectVS  = new HButton("button_changeplayer.png","button_changeplayer.png",null);
		button_selectVS.scale = Settings.spriteScale;
		
		button_selectVS.y = button_shop.y;
		button_selectVS.x = button_roulette.x;
		button_selectVS.x += 128 * Settings.spriteScale;
		button_selectVS.data = "changeplayer";
		button_selectVS.SignalRelease += HandleButtonSignalRelease;
		AddChild(button_selectVS);
		
		FSprite head = new FSprite("chahead" + Functions.LoadData("selectedCharacter") + ".png");
		head.scale =  Settings.spriteScale * 0.7f;
		head.x = button_selectVS.x;
		head.y = button_selectVS.y;
		AddChild(head);
		
		
		// Draws the button above the head sprite added after it.
		button_selectVS.MoveToTop();
		
		

		// On 9x16 screens the bars and bottom buttons are pushed 56 scaled units outward; the
		// energy button was already moved.
		if (Settings.is_9x16) {
			bottom.y -= 56 * Settings.spriteScale;	
			topTop.y += 56* Settings.spriteScale;	
			logo.y -=  56* Settings.spriteScale;
			button_roulette.y -= 56 * Settings.spriteScale;
			button_back.y -= 56 * Settings.spriteScale;
			button_selectVS.y -= 56 * Settings.spriteScale;
			head.y -= 56 * Settings.spriteScale;
			button_shop.y -= 56 * Settings.spriteScale;
			stageText.y += 56 * Settings.spriteScale;
			stageNumber.y += 56 * Settings.spriteScale;
		}
	}
	
	void Update(){
		
		// energyTime holds the start of the current 30-minute period. Example: 12.5 minutes
		// elapsed gives timeSpan 17.5, shown as "17" and "30".
		DateTime lastTime = Convert.ToDateTime(Functions.LoadData("energyTime"));
		DateTime now = DateTime.Now;
		double timeSpan = 30-(now-lastTime).TotalMinutes;
		// Seconds left in the current minute of the countdown, 59 down to 0.
		int timeSpanSec =  (int)(timeSpan * 60) % 60;
		
		// At most one point is granted per frame; when several periods are overdue, energyTime
		// moves 30 minutes each frame, so the following frames keep granting until caught up or
		// capped.
		if (timeSpan<=0){
			int energy = System.Convert.ToInt16(Functions.LoadData("energy"));
			energy ++;
			Functions.SaveData("energy",energy.ToString());
						
			if (energy>=5){
				jingli.text = energy.ToString();
				full.isVisible = true;
				
				// These objects exist here because Update is only subscribed in the branch that
				// creates them.
				maohao.RemoveFromContainer();
				_min.RemoveFromContainer();
				_sec.RemoveFromContainer();
				
				Functions.deleteData("energyTime");
				Futile.instance.SignalUpdate -= Update;
				
			}else{
				jingli.text = energy.ToString();
				
				string energyTime = Functions.LoadData("energyTime");
				
				DateTime lastTime2 = Convert.ToDateTime(energyTime);
				DateTime curTime = lastTime2.AddMinutes(30);
				Functions.SaveData("energyTime", curTime.ToString());
			}
			
		}else{
			
			// Pads to two digits, so 5 seconds shows as "05".
			if (timeSpanSec<10){
				_sec.text = "0"+timeSpanSec.ToString();	
			}else{
				_sec.text = timeSpanSec.ToString();	
			}
			
			// Whole minutes left, rounded down: 17.5 shows as "17".
			int integer = Mathf.FloorToInt((float)timeSpan);
			_min.text = integer.ToString();
			
		}
	}
	
	void HandleButtonSignalRelease (FButton obj)
	{
		// The string matches the data set on each button in the constructor.
		string _data = (string)obj.data;
		
		// Unsubscribing before leaving the page stops a second release from navigating twice;
		// "setup" keeps its handler because it opens a child on this page.
		if (_data != "setup") {			
			obj.SignalRelease -= HandleButtonSignalRelease;
		}
		
		if (_data == "back") {
			Core.instance.GoToPage(new Intro());
		} else if (_data == "changeplayer") {
			Core.instance.GoToPage(new CharacterSelecting("map"));	
		} else if (_data == "setup") {
			AddChild(new ZhuanPan());
		} else if (_data == "store") { //button shop
			Core.instance.GoToPage(new Mall("map") );
		}
		
		
	}
	public override void HandleRemovedFromStage ()
	{
		// Stops the energy countdown once the page leaves the stage.
		Futile.instance.SignalUpdate -= Update;
		base.HandleRemovedFromStage ();
	}
	
	
	
	/// <summary>
	/// Its y is the scroll offset: 0 is the bottom limit and maxHeight, which is negative, the top
	/// limit. Touches move y directly, and a release starts inertia through Update.
	/// </summary>
	public class BigMap:FContainer,FSingleTouchableInterface{
		float maxHeight;
		/// <summary>
		/// maxHeight divided by 13, so also negative; Update uses it to turn y into a stage row.
		/// </summary>
		float rowHeight;
		
		/// <summary>
		/// Each inertia frame removes speed/drag, so with 20 the speed keeps 95% per frame.
		/// </summary>
		float drag = 20f;
		bool inertiaMoving;
	
		/// <summary>
		/// Vertical deltas of in-bounds move events, averaged on release to get the inertia speed.
		/// </summary>
		List<float> speedArray;
		float speed;
		
		FSprite flight;
		
		int unlockedLevel;
		
		GoSpline path;
		
		public bool isScrolling;
		
		/// <summary>
		/// buttons[k] is level k+1; its data holds the level number.
		/// </summary>
		List<FSprite> buttons;
	
		public BigMap(){
			Futile.touchManager.AddSingleTouchTarget(this);
			
			// Route nodes are doubled and shifted down by offsetY, the same offset the stage
			// backgrounds get, so buttons line up with the art.
			path = new GoSpline("route",false);
			buttons = new List<FSprite>();
			
			float offsetY=250;
			
			for (int i=0,j=path.nodes.Count;i<j;i++){
				Vector3 point = new Vector3(path.nodes[i].x*2,path.nodes[i].y*2-offsetY,10);
				path.nodes[i] = point;
			}
			
			// Five backgrounds stacked 2048 apart, each with its lower edge at its y. maxHeight is
			// overwritten each pass, so the last one sets it: -(7942 + height) * scale + 200.
			for (int i=0;i<5;i++){
				FSprite bg = new FSprite("stage"+(i+1)+".png");
				bg.y += i*2048;
				bg.y -=offsetY;
				bg.anchorY = 0;
				AddChild(bg);
				
				maxHeight =	 - (bg.y + bg.height)*Settings.spriteScale +offsetY -50;
			}
			
			
			unlockedLevel = System.Convert.ToInt16(Functions.LoadData("unlockedLevel"));
			
			// The first and last route nodes get no button.
			for (int i=1,j=path.nodes.Count-1;i<j;i++){
		
				float x = path.nodes[i].x;
				float y = path.nodes[i].y;
				
				string imgName="";
				// The current level gets the "now" image, earlier levels an image chosen by stored
				// stars (3, 0 or other), and later levels the lock.
				if (i == unlockedLevel) {
					imgName = "button_stage_now.png";
				} else if (i < unlockedLevel) {
					int currentStars =  System.Convert.ToInt16(Functions.LoadData("l"+i+"stars"));
					imgName = currentStars == 3 ? "button_stage_3star.png" : currentStars==0?"button_stage_nonestar.png":"button_stage_star.png";
				} else {
					imgName = "button_stage_lock.png";
				}
				
				FSprite bg = new FSprite(imgName);
				bg.x = x;
				bg.y = y;
				bg.data = i;
				AddChild(bg);
				buttons.Add(bg);
			}
			
			for (int i=1,j=unlockedLevel;i<=j;i++){
				float x = path.nodes[i].x;
				float y = path.nodes[i].y;
				// Labels repeat 1 to 8 per opponent: level 16 shows 8, level 17 shows 1.
				int levelDiplay =i%8;
				if (levelDiplay==0){
					levelDiplay = 8;
				}
				HLabel hlabel = new HLabel("number_stage",levelDiplay.ToString());
				hlabel.x = x-4;
				hlabel.y = y+4;
				hlabel.setAlign("center");
				AddChild(hlabel);
			}
			
			for (int i=1,j=unlockedLevel;i<=j;i++){
				float x = path.nodes[i].x;
				float y = path.nodes[i].y;
				
				int stars = System.Convert.ToInt16(Functions.LoadData("l"+i+"stars"));
				
				// Three slots per level; the first `stars` slots are filled.
				for (int k=0;k<3;k++){
					string starImg = k < stars ? "img_star.png" : "img_starbg.png";
					FSprite star_bg = new FSprite(starImg);
					star_bg.x = x - 40 + k*(star_bg.width  );
					star_bg.y = y - 40;
					AddChild(star_bg);
				}
				
				
				// The marker waits hidden at the previous level's node (node 1 for level 1) so it
				// can fly to the current level.
				if (i==unlockedLevel){
					flight = new FSprite("img_flight.png");
					if (i==1){
						flight.x = x;
						flight.y = y;
						
					}else{
						flight.x = path.nodes[i-1].x;
						flight.y =path.nodes[i-1].y;
					
					}
					flight.isVisible = false;
					AddChild(flight);
					
				}
			}
			
			
			for (int i=0,j=Core.instance.roadFriendList.Count;i<j;i++){
				GCPlayer curPlayer = Core.instance.roadFriendList[i];
				if (curPlayer.playerID==Core.instance.GCPlayerID){
						continue;	
				}
				// Each other player is placed on route node score % 100, with 0 mapped to 100, so
				// the route needs at least 101 nodes. Example: score 237 uses node 37.
				int tag = System.Convert.ToInt16(curPlayer.playerScore) % 100;
				
				if (tag==0){
					tag = 100;
				}
				
				FSprite bg = new FSprite("img_topavatarbg.png");
				bg.x = path.nodes[tag].x +bg.width;
				bg.y = path.nodes[tag].y;
				AddChild(bg);

				
				FSprite avatar = new FSprite("Images/img_topavatar");
				avatar.x = bg.x;
				avatar.y = bg.y+4;
				AddChild(avatar);
				
				if (curPlayer.texture!=null){
					// The friend's texture is assigned after 0.2 s through the sprite's render
					// layer game object.
					Core.instance.Invoke(0.2f,()=>{
						avatar._renderLayer._gameObject
							.renderer.material.mainTexture = curPlayer.texture;						
					});
				}
			}
			
			
			// Splits the scroll range into 13 rows for the stage indicator.
			rowHeight = maxHeight/13 ;
			
			// Restores the offset saved in HandleRemovedFromStage.
			this.y = Settings.mapY ;
			
			if (Core.instance.shouldAutoFly){
				Core.instance.shouldAutoFly = false;
				// Centers the marker vertically: its screen y is this.y + flight.y * scale, which
				// is 0.
				this.y = -flight.y*Settings.spriteScale;
				Go.to(flight,1,new GoTweenConfig().setDelay(0.25f).onStart((AbstractGoTween)=>{
					FSoundManager.PlaySound("sfx_flight");
					if (path.nodes[unlockedLevel].x < flight.x){
						flight.scaleX*=-1;
					}
					flight.isVisible =true;
				}).floatProp("x",path.nodes[unlockedLevel].x).floatProp("y",path.nodes[unlockedLevel].y).onComplete((AbstractGoTween)=>{
					// buttons[unlockedLevel-1] is the current level's button.
					showStart(buttons[unlockedLevel-1]);		
				}));
			}
			
			
			GoSpline characterPath  = new GoSpline("character",false);
			// One character shows per started block of 8 levels: unlockedLevel 17 gives 2.125, so
			// characters 0 to 2 show; 16 gives 2, so only 0 and 1.
			float initialRow = (float)unlockedLevel/8;
			for (int i=0,j=characterPath.nodes.Count;i<j;i++){
				Vector3 point = new Vector3(characterPath.nodes[i].x*2,characterPath.nodes[i].y*2,10);
				FSprite character = new FSprite("Char_Fever_"+Settings.vsOrder[i]+".png");
				character.x = point.x;
				character.y = point.y;
				
				character.isVisible= false;
				AddChild(character);
				// Characters left of center are mirrored, except node 4, where the second flip
				// cancels the first.
				if (character.x<0){
					character.scaleX *= -1;
					if (i==4){
						character.scaleX *=-1;
					}
				}
				
				if (i<initialRow){
					character.isVisible = true;
				}
			}
		}
		
		void showStart(FSprite obj){
			// Splits a level number into opponent and sub-level: 17 gives 3 and 1, 16 gives 2 and
			// 8.
			float vs = (float)((int)obj.data) / 8;
			int versus = Mathf.CeilToInt(vs);
			int d =(int)(obj.data) % 8 ;
			
			if (d==0){
				d = 8;
			}
			
			Settings.level_main = versus.ToString();
			Settings.level_sub = d.ToString();
			Settings.level_index = obj.data.ToString();
			// The map stops taking touches while Start is open; Start's "no" button adds it back.
			Futile.touchManager.RemoveSingleTouchTarget(this);
			
			// The cast requires the current page to be the Map.
			Map page = (Map)Core.instance.page;
			Start start = new Start();
			start.scale = Settings.spriteScale;
			page.AddChild(start);
		}
		
		void HandleTagButtonSignalRelease(FSprite obj){
			int energy = System.Convert.ToInt16(Functions.LoadData("energy"));
			int infinite = System.Convert.ToInt16(Functions.LoadData("item-6"));
			// With no energy and no infinite item only the energy popup opens.
			if (energy==0 && infinite==0){
				Core.instance.page.AddChild(new energyPopup(false));
				return;
			}
			
			
			// The first tap on the current level, before the marker has flown, flies it there and
			// then opens Start; while any marker tween runs, taps are ignored.
			if ((int)obj.data==unlockedLevel && !flight.isVisible){
				if (path.nodes[unlockedLevel].x < flight.x){
					flight.scaleX*=-1;
				}
				flight.isVisible =true;
				Go.to(flight,1,new GoTweenConfig().setDelay(0.25f).onStart((AbstractGoTween)=>{
					FSoundManager.PlaySound("sfx_flight");
				}).floatProp("x",path.nodes[unlockedLevel].x).floatProp("y",path.nodes[unlockedLevel].y).onComplete((AbstractGoTween)=>{
					showStart(obj);
				}));
			}else {
				if (Go.tweensWithTarget(flight).Count!=0){
					return;
				}
				showStart(obj);
			}
			
			
		}
		
		
		public bool HandleSingleTouchBegan(FTouch touch)
		{
			// Declines the touch while the marker flies or while the Start panel has disabled
			// buttons.
			if (Go.tweensWithTarget(flight).Count!=0 || !Futile.buttonsTouchable){
				return false;
			}
			
			// Only unlocked levels, 1 to unlockedLevel, are highlighted.
			for (int i=0,j=unlockedLevel;i<j;i++){
				
				Vector2 local = buttons[i].GlobalToLocal(touch.position);
				
				if ( buttons[i].textureRect.Contains(local)) {
					buttons[i].shader = FShader.bloom2;
					FSoundManager.PlaySound("sfx_button_click1");
				}
			}
			
			// Stops any settle tween and inertia so the finger takes over.
			Go.killAllTweensWithTarget(this);
			Futile.instance.SignalUpdate -= Update;
			speedArray = new List<float>();
			
			speed = 0;
			isScrolling = false;
			
			return true;
		}

		public void HandleSingleTouchMoved (FTouch touch)
		{
			// Past either limit the map follows at half speed as a rubber band; no sample is
			// recorded and isScrolling is not set.
			if (y<maxHeight || y >0){
				y += touch.deltaPosition.y/2;
				return;
			}
			
			y += touch.deltaPosition.y;
			
			speedArray.Add(touch.deltaPosition.y);
			
			// A single move of more than 10 units marks the gesture as a drag, which suppresses
			// the tap on release.
			if (touch.deltaPosition.y >10 || touch.deltaPosition.y <-10){
				isScrolling = true;	
			}
		}
	

		public void HandleSingleTouchEnded (FTouch touch)
		{
			// Treated as a tap only if no move exceeded 10 units.
			if (!isScrolling){
				for ( int i = 0 ,j=unlockedLevel; i<j ; i ++){
					Vector2 local = buttons[i].GlobalToLocal(touch.position);
					
					if ( buttons[i].textureRect.Contains(local)) {
						HandleTagButtonSignalRelease(buttons[i]);
					}
						
				}
				
			}
			
			
			for ( int i = 0 ,j=buttons.Count ; i<j ; i ++){
				buttons[i].shader = FShader.Normal;
			}
			
			
			
			// Past a limit the map settles back over 0.25 s and no inertia starts.
			if (y>0){
				//only bottom
				Go.to(this,0.25f,new GoTweenConfig().floatProp("y",0).setEaseType(GoEaseType.QuadOut));
				return;
			}
			
			if (y<maxHeight){
				Go.to(this,0.25f,new GoTweenConfig().floatProp("y",maxHeight).setEaseType(GoEaseType.QuadOut));
				return;
			}
			
			
			speed = 0;
			for (int i=0;i<speedArray.Count;i++){
				speed += speedArray[i];
			}
			// The average delta per move event becomes the per-frame speed: deltas 12, 8 and 10
			// give 10.
			speed /= speedArray.Count;

			Futile.instance.SignalUpdate += Update;
		}
		
		void Update(){
			
			// Hitting a limit zeroes speed, unsubscribes and tweens back; the rest of this frame
			// still runs with zero speed.
			if (y>0){
				//only bottom
				speed = 0;
				Futile.instance.SignalUpdate -= Update;
				Go.to(this,0.25f,new GoTweenConfig().floatProp("y",0).setEaseType(GoEaseType.QuadOut));
				
			}
			
			if (y<maxHeight){
				speed = 0;
				Futile.instance.SignalUpdate -= Update;
				Go.to(this,0.25f,new GoTweenConfig().floatProp("y",maxHeight).setEaseType(GoEaseType.QuadOut));
			}
			
			
			
			// Speed decays geometrically, for example 10, 9.5, 9.025; Update unsubscribes only at
			// a limit, on a new touch or on removal.
			if (speed<0){
				y += speed;
				speed -= speed/drag;
			
			}else if (speed >0){
				
				y += speed;
				speed -= speed/drag;
			}
			
			// rowHeight is negative, so row is at most 0. Example: y at half of maxHeight gives
			// -6.5, ceiling -6, row 7; y = 0 gives 1; y = maxHeight gives 14, clamped to 13.
			float row = Mathf.Abs(y) / rowHeight;
			
			int currentRow = Mathf.Abs(Mathf.CeilToInt(row))+1;
			
			if (currentRow>13){
				currentRow = 13;
			}
			
			// Writes only when the row changes, then asks the stage to refresh its quads.
			if ( ((Map)Core.instance.page).stageNumber.text!= currentRow.ToString()){
				((Map)Core.instance.page).stageNumber.text =  currentRow.ToString();
				Settings.mapStage = currentRow;
			
				Futile.stage.HandleQuadsChanged();
			}
		}
		
		public void HandleSingleTouchCanceled (FTouch touch)
		{
		}
		
		
		public override void HandleRemovedFromStage ()
		{
			// Saved so the next BigMap opens at the same scroll offset.
			Settings.mapY = y;
			buttons.Clear();
			if (speedArray!=null){
				speedArray.Clear();
			}
			Futile.instance.SignalUpdate -= Update;
			Futile.touchManager.RemoveSingleTouchTarget(this);
			base.HandleRemovedFromStage ();
		}
		
		
		/// <summary>
		/// Start panel over a dimmed background: the player and opponent heads, the level's goals,
		/// and "no" and "yes" buttons.
		/// </summary>
		class Start : FContainer {
			public Start(){
				
				FSprite bg = new FSprite("bg.png");
				bg.shader = FShader.halfBlack;
				AddChild(bg);
				
				FSprite sprite = new FSprite("img_bg_start.png");
				AddChild(sprite);
				string selectedIndex = Functions.LoadData("selectedCharacter");
				FSprite player = new FSprite("nhead"+selectedIndex +"n.png");
				player.y+= 130;
				player.x-= player.width/1.7f;
				AddChild(player);
				
				FSprite text_vs = new FSprite("text_vs.png");
				text_vs.y = player.y - 50;
				AddChild(text_vs);
				
				// Relies on showStart setting level_main before construction; opponent n uses
				// vsOrder[n-1].
				FSprite enemy = new FSprite("nhead"+Settings.vsOrder[System.Convert.ToInt16(Settings.level_main)-1]+"n.png");
				enemy.scaleX *= -1;
				enemy.y = player.y;
				enemy.x += player.width/1.7f;
				AddChild(enemy);
				
				
				// Called before Core.instance.goals is read.
				Functions.initGoals();
				int n=0;
				foreach (Goal goal in Core.instance.goals){
			
					int color = goal.color;
					bool isFlour = goal.width>1;
					int number = goal.number;
					
					// Goals with width above 1 use the goal_4 prefix, others goal_1; colors 4 and
					// up, except 100, use the table entry alone.
					string imgName = string.Empty;
					
					if (color<4 || color==100){ // color==100 chocobaba
						imgName = isFlour?"goal_4"+Settings.colorTable[color] : "goal_1"+Settings.colorTable[color];
						
					}else{
						imgName =  Settings.colorTable[color].ToString();
					}
					Futile.atlasManager.LoadImage("Images/"+imgName);
					FSprite goalBg = new FSprite("Images/"+imgName);
					goalBg.anchorX = 1;
					// Goals are laid out 100 units apart.
					goalBg.x += n*100;
					goalBg.x -= 26;
					goalBg.y -= 54;
					AddChild(goalBg);
					HLabel num = new HLabel("number_goal",number.ToString());
					num.x += n*100;
					num.y = goalBg.y - 18;
					num.x -=36;
					AddChild(num);
					n++;
				}
				Futile.atlasManager.LoadImage("Images/item-1");
				Futile.atlasManager.LoadImage("Images/item-2");
				Futile.atlasManager.LoadImage("Images/item-3");
				HButton button_no  = new HButton("img_bg_popup_7.png");
				button_no.y-= 166;
				button_no.x-=170;
				
				button_no.data = "no";
				// Removing the panel restores buttonsTouchable, and the map is registered for
				// touches again.
				button_no.SignalRelease += (obj)=>{
					RemoveFromContainer();
					Futile.touchManager.AddSingleTouchTarget(((Map)Core.instance.page).bigmap);
				};
				
				AddChild(button_no);
				
				HButton button_yes  = new HButton(Functions.Localized("button_backtogame.png"));
				button_yes.y = button_no.y;
				button_yes.x+=56;
				button_yes.data = "yes";
				button_yes.SignalRelease += (obj)=>{
					Core.instance.GoToPage(new PowerUpInterface("map"));
				};
				AddChild(button_yes);
				
			
				
			}
			
			void HandleShopLogoSignalRelease (FButton obj)
			{
				obj.SignalRelease -= HandleShopLogoSignalRelease;
				Core.instance.GoToPage(new Mall("map"));
			}
			
			public override void HandleAddedToStage ()
			{
				// BigMap.HandleSingleTouchBegan checks this flag, so the map ignores touches while
				// the panel is shown.
				Futile.buttonsTouchable = false;
				base.HandleAddedToStage ();
			}
			public override void HandleRemovedFromStage ()
			{
				Futile.buttonsTouchable = true;
				base.HandleRemovedFromStage ();
			}
		}
	}
	
	
}
