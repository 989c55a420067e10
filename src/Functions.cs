/*
 * Builds the game's modal overlays and its settings screen on Futile containers, plus a static
 * helper class. Banner and Popup each clone the "FutileCamera" object into a second camera that
 * renders only the "Water" layer over the main view, and they mark their sprites usePopupCamera.
 * While either is on stage, Futile button touches are off. On removal each one disables the popup
 * camera on every render layer, turns touches back on and destroys the clone. PauseLayer opens
 * Popups to confirm leaving or restarting and attaches its own handlers to their buttons, Setup
 * toggles music and tutorial preferences, and Functions wraps PlayerPrefs, localized image names,
 * level goals and shuffling.
 */
using UnityEngine;
using System;
using System.Text;

/// <summary>
/// Temporary coin-reward overlay: a blinking background plus a system-font label, which removes
/// itself 2.45 seconds after construction.
/// </summary>
public class Banner : FContainer {
	GameObject popupCamera;
	GameObject textObj;
	FSprite bg;

	public Banner(string text) {
		// The container is raised 80 units first, because the label's world position below is
		// computed from this.y.
		y += 80f;
		var fcamera = GameObject.Find("FutileCamera");
		popupCamera = (GameObject)GameObject.Instantiate (fcamera);
		popupCamera.name = "PopupCamera";
		// The mask holds only the "Water" layer's bit, so the clone draws just objects on that
		// layer. textObj is put on that layer further down so the clone draws it.
		popupCamera.camera.cullingMask = 1<<LayerMask.NameToLayer("Water");
		popupCamera.camera.near = -200f;
		popupCamera.camera.far = 200f;
		// Because it clears only depth and has depth 100, the clone draws over the main camera's
		// image without erasing it.
		popupCamera.camera.clearFlags = CameraClearFlags.Depth;
		popupCamera.camera.depth = 100;

		bg = new FSprite ("c_18.png");
		bg.usePopupCamera = true;
		this.AddChild (bg);

		textObj = new GameObject();
		textObj.layer = LayerMask.NameToLayer("Water");
		var label = textObj.AddComponent<HSysLabel>();
		label.alignment = TextAlignment.Center;
		label.anchor = TextAnchor.MiddleCenter;
		label.maxLength = 19f;
		if (Application.systemLanguage == SystemLanguage.Chinese) {
			label.setText("恭喜你获得"+text+"猫币！");
		} else {
			label.setText("CONGRATULATIONS!\n"+text+" COINS！");
		}
		label.fontSize = 36;

		label.setShader(Shader.Find("SysFont/Unlit Transparent"));
		// The label lives on its own GameObject rather than as a Futile child, so its transform is
		// set directly. For example, with x 0 and y 80 it sits at (10, 80, 0).
		textObj.transform.position = new Vector3(this.x+10,this.y,0);
		textObj.transform.localScale = new Vector3(10,10,0);

		// Removal triggers HandleRemovedFromStage, which does all the cleanup.
		Core.instance.Invoke(2.45f,()=>{
			this.RemoveFromContainer();
		});	
		// The only unsubscription is in HandleRemovedFromStage, so Update keeps running until the
		// banner has been on stage and is removed.
		Futile.instance.SignalUpdate += this.Update;
	}

	void Update() {
		// Every tenth frame the background swaps between the two images. For example, frames 10,
		// 20 and 30 show c_17, c_18 and c_17 when it starts on c_18.
		if(Time.frameCount%10 == 0) {
			string name =bg.element.name;
			bg.SetElementByName(name == "c_18.png" ? "c_17.png" : "c_18.png" );
		}
	}

	public override void HandleAddedToStage() {
		// Blocks every Futile button while the banner is shown; the flag is set back to true on
		// removal.
		Futile.buttonsTouchable =false;
		base.HandleAddedToStage();
	}

	public override void HandleRemovedFromStage() {
		Futile.instance.SignalUpdate -= this.Update;
		// Popup sprites are drawn through each render layer's popup camera, so every layer must
		// drop it before the clone is destroyed below.
		for(int i=0,len=Futile.stage.renderer._allLayers.Count;i<len;i++) {
			Futile.stage.renderer._allLayers[i].disablePopupCamera();
		}
		Futile.buttonsTouchable =true;
		// Neither object is a Futile child, so both must be destroyed explicitly here.
		GameObject.DestroyImmediate(textObj);
		GameObject.DestroyImmediate(popupCamera);
		base.HandleRemovedFromStage();
	}
}

/// <summary>
/// Modal dialog. isSingle picks one closing OK button or a yes/no pair, filename is an optional
/// text image, showBlack decides whether the dimming sheet is visible, and type selects a few
/// layout variants.
/// </summary>
public class Popup:FContainer {
	public HButton yes;
	public HButton no;
	GameObject popupCamera;
	GameObject textObj;
	public Popup(bool isSingle,string filename,bool showBlack) {
		// Passing a null type means none of the "spinner", "powerup" or "character" variants
		// apply.
		create(isSingle,filename,showBlack,null);
	}
	public Popup(bool isSingle,string filename,bool showBlack,string type) {
		create(isSingle,filename,showBlack,type);
	}
	void create(bool isSingle,string filename,bool showBlack,string type) {
		var fcamera = GameObject.Find("FutileCamera");
		popupCamera = (GameObject)GameObject.Instantiate (fcamera);
		popupCamera.name = "PopupCamera";
		popupCamera.camera.cullingMask = 1<<LayerMask.NameToLayer("Water");
		popupCamera.camera.near = -200f;
		popupCamera.camera.far = 200f;
		popupCamera.camera.clearFlags = CameraClearFlags.Depth;
		popupCamera.camera.depth = 100;
		FSprite halfblack = new FSprite("bg.png");
		// Doubles the size of bg.png so the dimming sheet reaches past the screen background.
		halfblack.width *= 2;
		halfblack.height *= 2;
		halfblack.shader = FShader.halfBlack;
		halfblack.usePopupCamera = true;
		this.AddChild(halfblack);
		if(!showBlack) {
			// The render layer exists only once the sprite is on a layer, so the colour is set in
			// this callback. Color.clear keeps the sheet in place but makes it invisible.
			halfblack.HandleFRenderLayerAddedCallback = delegate() {
				halfblack._renderLayer._gameObject.renderer.material.color = 
					Color.clear;
			};
		}
		
		FSprite bg = new FSprite("img_bg_popup.png");
		bg.usePopupCamera = true;
		this.AddChild(bg);
		if(filename == "c_13.png") {
			Core.closeMBProgress();
		}
		// In the two-button form only "no" closes the popup. "yes" gets no handler here, so the
		// caller must attach one, as PauseLayer does.
		if(!isSingle) {
			FSprite ybg = new FSprite("img_bg_popupbutton_two.png");
			ybg.y-=100;
			ybg.usePopupCamera = true;
			this.AddChild(ybg);
			
			string res_filename = "button_confirm.png";
			if(type == "spinner") {
				res_filename = "img_bg_popup2_11.png";
			}
			yes = new HButton(
				Functions.Localized(res_filename));
			yes.y -= 98;
			// For "spinner" the confirm button ends at y -96 instead of -98.
			if(type == "spinner") {
				yes.y += 2;
			}
			// The confirm button sits 110 units right of centre and cancel 110 units left.
			yes.x += 110;
			yes.data = "yes";
			yes.usePopupCamera = true;
			this.AddChild(yes);
			
			string nofilename = "button_cancel.png";
			no = new HButton(
				Functions.Localized(nofilename));
			no.y -= 98;
			no.x -= 110;
			no.data = "no";
			no.usePopupCamera = true;
			no.SignalRelease += HandleNoSignalRelease;
			this.AddChild(no);
		} else {
			FSprite sbg = new FSprite("img_bg_popupbutton_one.png");
			sbg.y -= 100;
			sbg.usePopupCamera = true;
			this.AddChild(sbg);
			
			// In the single-button form the button closes the popup itself; "powerup" only swaps
			// its image.
			string res_filename = Functions.Localized("button_ok.png");
			if(type == "powerup") {
				res_filename = Functions.Localized("img_bg_popup2_11.png");
			}
			yes = new HButton(res_filename);
			yes.y -= 98;
			yes.data = "yes";
			yes.SignalRelease += HandleYesSignalRelease;
			yes.usePopupCamera = true;
			this.AddChild(yes);
		}
		
		if(type == "character") {
			// The "character" variant shows a fixed "10000" label at (-104, 52).
			HLabel num = new HLabel("number_overcoin","10000");
			num.x -= 104;
			num.y +=52;
			num._usePopupCamera();
			this.AddChild(num);
		}
		
		if(filename != null) {
			// Callers pass the base name, because it is localized here; a null filename shows no
			// text image.
			filename = Functions.Localized(filename);
			FSprite text = new FSprite(filename);
			text.y += 54;
			text.usePopupCamera = true;
			this.AddChild(text);
		}
	}
	void HandleNoSignalRelease (FButton obj)
	{
		// Each handler detaches itself before closing, so it runs once per subscription.
		obj.SignalRelease -= (HandleNoSignalRelease);
		this.RemoveFromContainer();
	}

	void HandleYesSignalRelease (FButton obj)
	{
		obj.SignalRelease -= (HandleYesSignalRelease);
		this.RemoveFromContainer();
	}
	public override void HandleAddedToStage() {
		Futile.buttonsTouchable =false;
		
		base.HandleAddedToStage();
	}
	public override void HandleRemovedFromStage() {
		if(textObj != null) {
			GameObject.DestroyImmediate(textObj);
		}
		// Same layer and camera cleanup as Banner, in the same order: layers first, then the
		// camera clone.
		for(int i=0,len=Futile.stage.renderer._allLayers.Count;i<len;i++) {
			Futile.stage.renderer._allLayers[i].disablePopupCamera();
		}
		Futile.buttonsTouchable =true;

		GameObject.DestroyImmediate(popupCamera);
		base.HandleRemovedFromStage();
	}
}

/// <summary>
/// Settings screen. prev decides where the back button leads, and every fifteenth touch on Android
/// opens Core.ShowExchange.
/// </summary>
public class Setup:FContainer,FSingleTouchableInterface {
	FSprite musicSwitcher;
	FSprite helpSwitcher;
	string prevScene;
	int touchedCount = 0;
	public Setup(string prev) {
		prevScene = prev;
		data = "setupLayer";
		string res_filename;
		
		FSprite bg = new FSprite("bg.png");
		this.AddChild(bg);
		
		FSprite bottom = new FSprite("img_ui_bottom.png");
		// Aligns the bar's lower edge with the background's lower edge. For example, a background
		// 1136 tall and a bar 100 tall give y = -568 + 50 = -518.
		bottom.y -= bg.textureRect.height/2;
		bottom.y += bottom.height/2;
		this.AddChild(bottom);
		
		FSprite top = new FSprite("img_ui_top.png");
		// Mirror of the bottom bar, aligned to the top edge.
		top.y += bg.textureRect.height/2;
		top.y -= top.height/2;
		this.AddChild(top);
		
		FSprite top_popup = new FSprite("img_bg_popup_10.png");
		top_popup.y += top_popup.height/2;
		top_popup.y += 312;
		this.AddChild(top_popup);
		
		HLabel coin = 
			new HLabel("number_coin_big",Functions.LoadData("coin"),10);
		coin.setAlign("right");
		coin.y = 358;
		coin.x += 190;
		this.AddChild(coin);
		
		FContainer container = new FContainer();
		this.AddChild(container);
		
		FSprite copyright = new FSprite("img_copyright.png");
		copyright.scale = Settings.spriteScale;
		copyright.y = bottom.y+6*Settings.spriteScale;
		this.AddChild(copyright);
		
		FSprite setup_bg = new FSprite("img_bg_setup.png");
		setup_bg.y += setup_bg.height/2;
		setup_bg.y -= 208;
		container.AddChild(setup_bg);
		
		// Any stored value other than "on", including an unset key, shows the muted image.
		res_filename = PlayerPrefs.GetString("music")=="on" ? 
			"new_sound1.png" : 
				"new_sound2.png";
		res_filename = Functions.Localized(res_filename);
		HButton musicBtn = new HButton(res_filename);
		musicBtn.x -= 130;
		musicBtn.y = 256;
		musicBtn.SignalRelease += HandleSoundSignalRelease;
		container.AddChild(musicBtn);
		
		res_filename = PlayerPrefs.GetString("tutorial") == "on" ? 
			"new_guild1.png" : 
				"new_guild2.png";
		res_filename = Functions.Localized(res_filename);
		HButton tutorialBtn = new HButton(res_filename);
		tutorialBtn.x += 130;
		tutorialBtn.y = musicBtn.y;
		tutorialBtn.SignalRelease += HandleHelpSignalRelease;
		container.AddChild(tutorialBtn);
		
		// These two buttons exist on every platform except iPhone.
		if(Application.platform != RuntimePlatform.IPhonePlayer) {
			HButton connectFBBtn = new HButton(
				Functions.Localized("button_weibounlock.png"));
			connectFBBtn.x -= 130;
			connectFBBtn.y += 150;
			connectFBBtn.SignalRelease += pbtn=> {
					Core.SinaExit();
				};
			container.AddChild(connectFBBtn);

			HButton restoreBtn = new HButton(
				Functions.Localized("new_restore.png"));
			restoreBtn.x += 130;
			restoreBtn.y = connectFBBtn.y-4;
			restoreBtn.SignalRelease += pbtn=> {
				Core.IAPRestore();
			};
			container.AddChild(restoreBtn);
		}
		
		
		HButton contactUsBtn = new HButton(
			Functions.Localized("img_contactus.png"));
		contactUsBtn.y -= 240;
		contactUsBtn.SignalRelease += pbtn=> {
			Application.OpenURL("mailto:contact@mail.example?subject=Contact");
		};
		container.AddChild(contactUsBtn);
		
		FSprite modes_bg = new FSprite("img_bg_popup_4.png");
		// Positions the panel by its corner, so its lower edge lands at -376 and its left edge at
		// -152.
		modes_bg.y += modes_bg.height/2-376;
		modes_bg.x += modes_bg.width/2-152;
		this.AddChild(modes_bg);
		
		HButton backSelectMenu = new HButton(
			Functions.Localized("button_start_fanhui.png"));
		backSelectMenu.y= modes_bg.y+2;
		backSelectMenu.x= modes_bg.x;
		backSelectMenu.SignalRelease += HandleBackSignalRelease;
		this.AddChild(backSelectMenu);
		// Registers the screen for single touches so they can be counted; it is unregistered in
		// HandleRemovedFromStage.
		Futile.touchManager.AddSingleTouchTarget(this);
		if(Settings.is_9x16) {
			bottom.y -= 56*Settings.spriteScale;
			top.y += 56*Settings.spriteScale;
			copyright.y -= 56*Settings.spriteScale;
		}
	}

	public bool HandleSingleTouchBegan(FTouch touch) {
		// The count covers touches anywhere on the screen. At 15 it resets to 0 whatever the
		// platform, and returning false leaves the touch unclaimed.
		touchedCount++;
		if(touchedCount >= 15) {
			touchedCount = 0;
			if(Application.platform == RuntimePlatform.Android) {
				Core.ShowExchange();
			}
		}
		return false;
	}

	public void HandleSingleTouchMoved(FTouch touch) {
	}

	public void HandleSingleTouchEnded(FTouch touch) {
	}

	public void HandleSingleTouchCanceled(FTouch touch) {
	}
	
	void HandleSoundSignalRelease (FButton obj)
	{
		// Toggles music, and any value other than "on" becomes "on". The image shown then matches
		// the new state.
		string state = PlayerPrefs.GetString("music") == "on" ? "off":"on";
		PlayerPrefs.SetString("music",state);
		if(state == "off") {
			FSoundManager.MuteMusic();
		} else {
			FSoundManager.UnmuteMusic();
		}
		obj.sprite.SetElementByName(
			state=="on" ? Functions.Localized("new_sound1.png") : 
				Functions.Localized("new_sound2.png") );
	}
	void HandleHelpSignalRelease (FButton obj)
	{
		// Turning the tutorial on or off sets all the related tutorial flags to the same state.
		string state = PlayerPrefs.GetString("tutorial") == "on" ?
			"off":"on";
		PlayerPrefs.SetString("tutorial",state);
		if(state == "on") {
			PlayerPrefs.SetString("tutorial-fever","on");
			PlayerPrefs.SetString("tutorial-counter","on");
			PlayerPrefs.SetInt("showTutorial4",1);
			PlayerPrefs.SetInt("showTutorial16",1);
			PlayerPrefs.SetInt("showTutorial8",1);
			PlayerPrefs.SetInt("showTutorial13",1);
			PlayerPrefs.SetInt("showTutorial14",1);
			PlayerPrefs.SetString("tutorial-matrix","on");
		} else {
			PlayerPrefs.SetString("tutorial-fever","off");
			PlayerPrefs.SetString("tutorial-counter","off");
			PlayerPrefs.SetInt("showTutorial4",0);
			PlayerPrefs.SetInt("showTutorial16",0);
			PlayerPrefs.SetInt("showTutorial8",0);
			PlayerPrefs.SetInt("showTutorial13",0);
			PlayerPrefs.SetInt("showTutorial14",0);
			PlayerPrefs.SetString("tutorial-matrix","off");
		}
		obj.sprite.SetElementByName(
			state=="on" ? Functions.Localized("new_guild1.png") : 
				Functions.Localized("new_guild2.png") );
	}
	void HandleBackSignalRelease (FButton obj)
	{
		// From "map", a stored selectedCharacter of "0" goes to character selection and anything
		// else goes to Map. Every other prev value goes to Intro.
		obj.SignalRelease -= (HandleBackSignalRelease);
		if(prevScene == "map") {
			if(Functions.LoadData("selectedCharacter") == "0") {
				Core.instance.GoToPage(new CharacterSelecting("intro"));
			} else {
				Core.instance.GoToPage(new Map());
			}
		} else {
			Core.instance.GoToPage(new Intro());
		}
	}

	public override void HandleRemovedFromStage() {
		Futile.touchManager.RemoveSingleTouchTarget(this);
		base.HandleRemovedFromStage();
	}
}

/// <summary>
/// In-game pause overlay with a dimmed background. Its buttons open confirmation Popups, and
/// pauseContainer is hidden while a popup is showing.
/// </summary>
public class PauseLayer:FContainer {
	FContainer pauseContainer;
	Popup popup;

	public PauseLayer(string score,string coin) {

		data = "pauseLayer";
		FSprite bg = new FSprite("bg.png");
		bg.shader = FShader.halfBlack;
		this.AddChild(bg);
		
		pauseContainer = new FContainer();
		pauseContainer.scale = Settings.spriteScale;
		FSprite pausebg = new FSprite(Functions.Localized("img_bg_pause.png"));
		pauseContainer.AddChild(pausebg);
		
		string filename = PlayerPrefs.GetString("music") == "on" ? 
			"button_echo1.png" : 
				"button_echo2.png";
		
		HButton musicBtn = new HButton(
			filename,filename,null);
		musicBtn.y -= 76;
		musicBtn.SignalRelease += HandleMusicButtonSignalRelease;
		musicBtn.x += 100;
		pauseContainer.AddChild(musicBtn);
		// The level number is shown only in "guanka" mode.
		if(Settings.gameMode == "guanka") {
			HLabel nlevel = new HLabel("number_stage_top",Settings.level_index);
			nlevel.y += 36;
			nlevel.x -= 54;
			pauseContainer.AddChild(nlevel);
		}
		
		HButton mapbtn = new HButton("button_backtostage.png");
		mapbtn.x -= 160;
		mapbtn.y -= 170;
		mapbtn.SignalRelease += HandleToMapSignalRelease;
		pauseContainer.AddChild(mapbtn);
		
		HButton restart = new HButton("button_restart.png");

		restart.x -= 40;
		restart.y = mapbtn.y;
		restart.SignalRelease += HandleRestartSignalRelease;
		pauseContainer.AddChild(restart);
		
		string res_filename = string.Empty;
		if(Application.systemLanguage == SystemLanguage.Chinese) {
			res_filename = "button_backtogame.png";
		} else {
			res_filename = "button_back_eng.png";
		}
		HButton backbtn = new HButton(res_filename);
		backbtn.x += 120;
		backbtn.y = mapbtn.y;
		backbtn.SignalRelease += HandleGoonSignalRelease;
		pauseContainer.AddChild(backbtn);
		
		
		this.AddChild(pauseContainer);
		
	}
	/// <summary>
	/// Opens a yes/no confirmation and hides the pause panel. The Popup's own "no" handler closes
	/// it, and the handlers added here react to each choice.
	/// </summary>
	void HandleToMapSignalRelease (FButton obj)
	{
		if(Settings.gameMode == "guanka") {
			popup = new Popup(false,"text_backtomap.png",false);
		} else {
			popup = new Popup(false,"text_backtomenu.png",false);
		}
		popup.scale = Settings.spriteScale;
		popup.yes.SignalRelease += HandlePopupyesSignalRelease;
		popup.no.SignalRelease += HandlePopupnoSignalRelease;
		this.AddChild(popup);
		pauseContainer.isVisible = false;
	}
	void HandlePopupnoSignalRelease (FButton obj)
	{
		// The popup closes itself via its own handler, so this only shows the pause panel again.
		obj.SignalRelease -= HandlePopupnoSignalRelease;

		pauseContainer.isVisible = true;
		
	}
	/// <summary>
	/// Decrements the stored energy without going below 0. When the result is under 5 and no
	/// "energyTime" exists, the current time is saved. For example, 5 becomes 4 and the timestamp
	/// is stored, while 0 stays 0 and no timestamp is written.
	/// </summary>
	public static void reduceEnergy() {
		var crr_energy = System.Convert.ToInt16(Functions.LoadData("energy"));
		if(crr_energy != 0) {
			crr_energy--;
			if(crr_energy < 5 && !Functions.hasKey("energyTime")) {
				string time = System.DateTime.Now.ToString();
				Functions.SaveData("energyTime",time);
			}
		}
		Functions.SaveData("energy",crr_energy.ToString());
	}
	void HandlePopupyesSignalRelease (FButton obj)
	{
		obj.SignalRelease -= HandlePopupyesSignalRelease;
		// All three containers are removed before leaving, which restores touches and the camera
		// through Popup's removal. In "guanka" mode leaving costs one energy.
		pauseContainer.RemoveFromContainer();
		popup.RemoveFromContainer();
		this.RemoveFromContainer();
		if(Settings.gameMode == "guanka") {
			reduceEnergy();
			Core.instance.GoToPage(new Map());
		} else {
			Core.instance.GoToPage(new Intro());
		}
	}
	void HandleRestartPopupyesSignalRelease (FButton obj)
	{
		obj.SignalRelease -= HandleRestartPopupyesSignalRelease;
		// In "guanka" mode a restart costs one energy. If that leaves energy at 0 and item-6 is
		// also 0, an energyPopup is shown on the current page instead of a new game.
		if(Settings.gameMode == "guanka") {
			reduceEnergy();
			var energy = System.Convert.ToInt16(Functions.LoadData("energy"));
			var infinite = System.Convert.ToInt16(Functions.LoadData("item-6"));
			if(Settings.gameMode == "guanka" && energy == 0 && infinite==0) {
				pauseContainer.RemoveFromContainer();
				popup.RemoveFromContainer();
				this.RemoveFromContainer();
				Core.instance.page.AddChild(new energyPopup(true));
				return;
			}
		}
		pauseContainer.RemoveFromContainer();
		popup.RemoveFromContainer();
		this.RemoveFromContainer();
		// Goals are rebuilt before the new Game, so progress from the abandoned run is dropped.
		Functions.initGoals();
		Core.instance.GoToPage(new Game());
	}
	void HandleGoonSignalRelease (FButton obj)
	{
		// Resumes play by calling the pause handler of the current page, which must be a Game.
		obj.SignalRelease -= HandleGoonSignalRelease;
		(Core.instance.page as Game).HandlePauseSignalPress(null);
	}
	void HandleRestartSignalRelease (FButton obj)
	{
		string text;
		if(Settings.gameMode == "guanka") {
			text = "text_restart.png";
		} else {
			text = "text_restart1.png";
		}
		popup = new Popup(false,text,false);
		popup.scale = Settings.spriteScale;
		popup.yes.SignalRelease += HandleRestartPopupyesSignalRelease;
		popup.no.SignalRelease += HandleRestartPopupnoSignalRelease;
		this.AddChild(popup);
		pauseContainer.isVisible = false;
		
	}
	void HandleRestartPopupnoSignalRelease (FButton obj)
	{
		obj.SignalRelease -= HandleRestartPopupnoSignalRelease;

		pauseContainer.isVisible = true;
		
	}
	void HandleMusicButtonSignalRelease (FButton obj)
	{
		// Same toggle as Setup's music button, but with the pause screen's images.
		string state = PlayerPrefs.GetString("music") == "on" ? "off":"on";
		PlayerPrefs.SetString("music",state);
		if(state == "off") {
			FSoundManager.MuteMusic();
		} else {
			FSoundManager.UnmuteMusic();
		}
		obj.sprite.SetElementByName(
			state=="on" ? "button_echo1.png" : "button_echo2.png" );
	}

}

/// <summary>
/// Shared helpers: saved values, localized image names, the menu's game setup, level goals and
/// shuffling.
/// </summary>
public class Functions {
	// Saved values are strings in PlayerPrefs, so PlayerPrefs.DeleteAll clears them too.
	public static string LoadData(string key) {
		return PlayerPrefs.GetString(key);
	}

	public static void SaveData(string key, string value) {
		PlayerPrefs.SetString(key, value);
	}

	public static bool hasKey(string key) {
		return PlayerPrefs.HasKey(key);
	}

	public static void deleteData(string key) {
		PlayerPrefs.DeleteKey(key);
	}

	/// <summary>
	/// The image's name in the language atlas Core.Start loaded: Chinese Simplified keeps the
	/// name, other languages use the "_en" image, e.g. "button_ok.png" gives "button_ok_en.png".
	/// </summary>
	public static string Localized(string name) {
		if(Application.systemLanguage == SystemLanguage.ChineseSimplified) {
			return name;
		}
		// Only the last ".png" gets the suffix, and names without ".png" come back unchanged, e.g.
		// "icon" stays "icon".
		int dot = name.LastIndexOf(".png");
		return dot < 0 ? name : name.Insert(dot, "_en");
	}

	/// <summary>
	/// Readies Settings for a game started from the menu: no power-ups picked, classic mode
	/// starting at the first opponent.
	/// </summary>
	public static void InitGameConfig() {
		Settings.powerupTempList = new System.Collections.Generic.List<int>();
		Settings.classicBossIndex = 0;
	}

	/// <summary>
	/// Fills Core.instance.goals with fresh goals of level Settings.level_index. LevelData has one
	/// line per level, goals separated by ';', each goal "color,width,number".
	/// </summary>
	public static void initGoals() {
		// The goal list is replaced, never appended to, so goals from an earlier level are
		// discarded.
		Core.instance.goals = new System.Collections.Generic.List<Goal>();
		string[] lines = Core.instance.LevelData.text.Split('\n');
		// level_index is 1-based, so "3" reads lines[2]. Trim strips a trailing "\r" from CRLF
		// text.
		string line = lines[Convert.ToInt32(Settings.level_index) - 1].Trim();
		foreach(string part in line.Split(';')) {
			// Each goal needs at least three comma-separated integers; "2,3,5" gives color 2,
			// width 3 and number 5.
			string[] values = part.Split(',');
			Goal goal = new Goal();
			goal.color = Convert.ToInt32(values[0]);
			goal.width = Convert.ToInt32(values[1]);
			goal.number = Convert.ToInt32(values[2]);
			Core.instance.goals.Add(goal);
		}
	}

	/// <summary>
	/// Shuffles the array in place (Fisher-Yates with UnityEngine.Random) and returns it.
	/// </summary>
	public static int[] RandomizeArray(int[] array) {
		for(int i = array.Length - 1; i > 0; i--) {
			// The int overload excludes its maximum, so j ranges from 0 to i. With length 4, i = 3
			// picks j from 0 to 3.
			int j = UnityEngine.Random.Range(0, i + 1);
			int tmp = array[i];
			array[i] = array[j];
			array[j] = tmp;
		}
		return array;
	}
}
