/*
 * Builds a screen where the player picks up to three power-up tiles before a round. It shows their
 * summed coin cost. On start, it spends the coins and passes the chosen indices to the Game page
 * through Settings.powerupTempList. Each tile button carries its index in data. A release copies
 * that index into the first free slot of topButtons, and releasing the tile or its top copy again
 * clears that slot. updatePrice recomputes total from the slots after each change. When the
 * tutorial flag is set, fingerStep makes tiles 0, 1 and 2 be taken in order before start works.
 */
using UnityEngine;
using System.Collections.Generic;


public class PowerUpInterface : FContainer{

	/// <summary>
	/// Unity GameObjects holding the per-tile price labels; they are not children of this
	/// container, so disableLabels, enableLabels and HandleRemovedFromStage must walk this list by
	/// hand.
	/// </summary>
	List<GameObject> prices = new List<GameObject>();
	List<FButton> buttons = new List<FButton>();
	List<FSprite> sprites = new List<FSprite>();
	GameObject textfield = new GameObject();
	GameObject spending = new GameObject();
	/// <summary>
	/// Three slots for picked power-ups, filled first-free-first; a null entry is an empty slot,
	/// and the slot index selects the matching entry in topPositions.
	/// </summary>
	FButton[] topButtons = new FButton[3];
	Vector2[] topPositions = new Vector2[]{new Vector2(-40, 246), new Vector2(90, 246), new Vector2(220, 246)};
	/// <summary>
	/// Kept equal to the number of non-null entries in topButtons; 3 means every slot is full, so
	/// presses stop highlighting and a further release shows a popup.
	/// </summary>
	int selectedCount = 0;
	long total = 0;
	public HLabel coin;
	FSprite finger;
	/// <summary>
	/// Index of the next tile the tutorial expects (0 to 2), reaching 3 once all three are taken,
	/// which is the only value that lets start proceed in the tutorial.
	/// </summary>
	int fingerStep = 0;
	bool tutorial = false;
	HButton next;


	public PowerUpInterface(string prev){
		FSprite bg = new FSprite("bg.png");
		AddChild(bg);

		FSprite bottom = new FSprite("img_ui_bottom.png");
		// Anchors the bottom bar to the background's lower edge: move down half the background
		// height, then up half the bar's own height; the top bar mirrors this.
		bottom.y -= bg.textureRect.height / 2;
		bottom.y +=  bottom.height / 2;
		AddChild(bottom);

		FSprite top = new FSprite("img_ui_top.png");
		top.y +=  bg.textureRect.height / 2;
		top.y -= top.height / 2;
		AddChild(top);

		FSprite coinTitle = new FSprite("img_bg_popup_10.png");
		coinTitle.y += coinTitle.height / 2;
		coinTitle.y += 312;
		coinTitle.x += coinTitle.width / 2 - 272;
		AddChild(coinTitle);

		coin = new HLabel("number_coin_big", Functions.LoadData("coin"));
		coin.setAlign("right");
		coin.y = 358;
		coin.x += 140;
		AddChild(coin);

		HButton plus = new HButton("button_plus1.png");
		plus.y += plus.sprite.height / 2;
		plus.y += 312;
		plus.x += plus.sprite.width / 2 + 168;
		// Hides the separately rendered labels before adding the purchase overlay; enableLabels is
		// not called anywhere in this class.
		plus.SignalRelease += delegate(FButton obj) {
			disableLabels();
			AddChild(new IAP("powerup"));
		};
		AddChild(plus);

		FSprite coinBoard = new FSprite("img_bg_popup_22.png");
		coinBoard.y += coinBoard.height / 2 - 240;
		AddChild(coinBoard);

		FSprite priceTitle = new FSprite("img_bg_popup_11.png");
		priceTitle.y += priceTitle.height / 2 + 192;
		priceTitle.x += priceTitle.width / 2 - 104;
		AddChild(priceTitle);

		FSprite smallCoin = new FSprite("small_coin.png");
		smallCoin.y = 72;
		smallCoin.x -= 32;
		AddChild(smallCoin);

		HSysLabel s = spending.AddComponent<HSysLabel>();
		s.alignment = TextAlignment.Right;
		s.anchor = TextAnchor.MiddleRight;
		s.maxLength = 19;
		s.setText("0");
		s.fontSize = 20;
		s.setShader(Shader.Find("SysFont/Unlit Transparent"));

		spending.transform.position = new Vector3(39, smallCoin.y - 1, 0);
		spending.transform.localScale = new Vector3(10, 10, 0);

		FSprite boardTitle = new FSprite("img_bg_popup_13.png");
		boardTitle.y = priceTitle.y;
		boardTitle.x += boardTitle.width / 2 - 270;
		AddChild(boardTitle);

		HButton character = new HButton("chahead" + Functions.LoadData("selectedCharacter") + ".png");
		character.x = boardTitle.x;
		character.y = boardTitle.y;
		character.SignalRelease += delegate(FButton obj) {
			Core.instance.GoToPage(new CharacterSelecting("powerup_" + prev));
		};
		AddChild(character);

		FSprite introTitle = new FSprite("img_bg_popup_23.png");
		introTitle.y += introTitle.height / 2 + 112;
		AddChild(introTitle);

		HSysLabel i = textfield.AddComponent<HSysLabel>();
		i.alignment = TextAlignment.Left;
		i.anchor = TextAnchor.MiddleLeft;
		if(Application.systemLanguage == SystemLanguage.Chinese){
			i.simpleSetText("提示：点击装备道具");
			i.fontSize = 24;
		}else{
			i.simpleSetText("Intro: Tap to equip the power-ups");
			i.fontSize = 21;
		}

		textfield.transform.position = new Vector3(-234, 154, 0);
		textfield.transform.localScale = new Vector3(10, 10, 0);

		// Survival mode shows seven tiles and other modes five; the index j also selects the tile
		// image, price and intro text, so those arrays need at least count entries.
		int count = Settings.gameMode == "survival" ? 7 : 5;
		float y = -18;
		float dx = -314;
		tutorial = PlayerPrefs.GetInt("powerupTutorial") == 1;
		for(int j = 0;j < count;++j){
			// Each tile sits 124.8 right of the previous one, so the first lands at -314 + 124.8 =
			// -189.2. After index 3, dx resets and y drops 128, so index 4 starts a second row at
			// -189.2, -146.
			dx += 124.8f;
			FButton button = new FButton("img_bg_popup_21.png");
			button.x = dx;
			button.y = y;
			button.data = j;
			button.SignalPress += HandleButtonSignalPress;
			button.SignalRelease += HandleButtonSignalRelease;
			button.SignalReleaseOutside += HandleButtonSignalReleaseOutside;
			AddChild(button);
			buttons.Add(button);
			
			FSprite sprite = new FSprite("powerup_" + j + ".png");
			sprite.x = dx;
			sprite.y = y;
			AddChild(sprite);
			sprites.Add(sprite);
			
			GameObject price = new GameObject();
			HSysLabel label = price.AddComponent<HSysLabel>();
			label.alignment = TextAlignment.Left;
			label.anchor = TextAnchor.MiddleLeft;
			label.maxLength = 19;
			label.setText(Settings.powerUpPrices[j].ToString());
			label.fontSize = 22;
			label.setShader(Shader.Find("SysFont/Unlit Transparent"));
			label.renderQueue = 3006;
			price.transform.position = new Vector3(dx - 12, y - 60, 0);
			price.transform.localScale = new Vector3(10, 10, 0);
			prices.Add(price);

			FSprite priceCoin = new FSprite("small_coin.png");
			priceCoin.y = price.transform.position.y;
			priceCoin.x = dx - 28;
			AddChild(priceCoin);

			sprite.scale = 0.7f;

			if(j == 3){
				dx = -314;
				y -= 128;
			}

			// In the tutorial the finger starts beside tile 0 and bobs 10 units up and down; -1
			// iterations with PingPong makes the tween loop until it is killed.
			if(tutorial && j == 0){
				finger = new FSprite("finger.png");
				finger.x = button.x + 40;
				finger.y = button.y - 50;
				Go.to(finger, 0.4f, new GoTweenConfig().floatProp("y", finger.y + 10).setIterations(-1, GoLoopType.PingPong));
				AddChild(finger);
			}

		}
		
		FSprite startBoard = new FSprite("img_bg_popup_24.png");
		startBoard.y += startBoard.height / 2 - 376;
		startBoard.x += startBoard.width / 2 - 164;
		AddChild(startBoard);
		
		next = new HButton(Functions.Localized("button_start.png"));
		next.scale = 0.9f;
		next.y = startBoard.y - 2;
		next.x = startBoard.x;
		next.SignalRelease += delegate(FButton obj) {
			// If the picked total exceeds the current coins, nothing is spent; the popup's yes
			// button removes the popup and opens the purchase overlay instead.
			if(total > GM.getCoin()){
				Popup popup = new Popup(true, "outofmaobi.png", true, "powerup");
				popup.yes.SignalRelease += delegate(FButton obj2) {
					popup.RemoveFromContainer();
					disableLabels();
					AddChild(new IAP("powerup"));
				};
				AddChild(popup);
			}else{
				// In the tutorial, start is ignored until fingerStep reaches 3, meaning tiles 0, 1
				// and 2 were all taken.
				if(tutorial){
					if(fingerStep != 3){
						return;
					}
				}
				// Clearing powerupTutorial means the next construction of this screen reads it as
				// not 1 and builds the normal layout with a back button.
				PlayerPrefs.SetString("tutorial", "off");
				PlayerPrefs.SetInt("powerupTutorial", 0);
				GM.SpendCoins(total);
				Settings.powerupTempList = new List<int>();
				// Slots are read in order 0 to 2 and empty ones skipped, so the list holds between
				// zero and three tile indices in slot order.
				for(int p = 0;p < 3;p++){
					if(topButtons[p] != null){
						Settings.powerupTempList.Add((int)topButtons[p].data);
					}
				}
				Core.instance.GoToPage(new Game());
			}
		};
		AddChild(next);

		HButton back = null;
		// The tutorial layout has no back button and moves the start board and button to the
		// centre instead.
		if(!tutorial){
			back = new HButton("img_bg_popup_7.png");
			back.y += back.sprite.height / 2 - 376;
			back.x += back.sprite.width / 2 - 264;
			back.SignalRelease += delegate(FButton obj) {
				// prev picks where back leads: "paihangbang" goes to PaiHangBang, any other value
				// goes to Map.
				if(prev == "paihangbang"){
					Core.instance.GoToPage(new PaiHangBang());
				}else{
					Core.instance.GoToPage(new Map());
				}
			};
			AddChild(back);
		}else{
			startBoard.x = 0;
			next.x = 4;
		}

		if(Settings.is_9x16){
			top.y += 56;
			bottom.y -= 56;
			coin.y += 56;
			plus.y += 56;
			coinTitle.y += 56;

			if(back != null){
				back.y -= 36;
			}

			startBoard.y -= 36;
			next.y -= 36;
		}

	}
	/// <summary>
	/// Hides every Unity label this screen owns: the spending total, the intro text and each price.
	/// </summary>
	public void disableLabels(){
		spending.SetActive(false);
		textfield.SetActive(false);

		for(int i = 0;i < prices.Count;i++){
			prices[i].SetActive(false);
		}
	}
	public void enableLabels(){
		spending.SetActive(true);
		textfield.SetActive(true);

		for(int i = 0;i < prices.Count;i++){
			prices[i].SetActive(true);
		}
	}

	/// <summary>
	/// Once three are picked, pressing does not highlight the tile, so there is nothing to reset
	/// here. A picked tile keeps its picked look.
	/// </summary>
	void HandleButtonSignalReleaseOutside (FButton obj)
	{
		if(selectedCount == 3){
			return;
		}
		// A tile already in a slot keeps its picked look; any other tile gets its unpressed image
		// back, since the press had highlighted it.
		for(int i = 0;i < topButtons.Length;i++){
			if(topButtons[i] != null && topButtons[i].data == obj.data){
				return;
			}
		}
		obj.sprite.SetElementByName("img_bg_popup_21.png");
	}

	/// <summary>
	/// Rebuilds total from scratch over the filled slots, so it stays correct after any add or
	/// remove; for example, slots holding tiles 1 and 3 give powerUpPrices[1] + powerUpPrices[3].
	/// </summary>
	void updatePrice (){
		total = 0;
		for(int i = 0;i < topButtons.Length;i++){
			if(topButtons[i] != null){
				int index = (int)topButtons[i].data;
				int price = Settings.powerUpPrices[index];
				total += price;
			}
		}
		spending.GetComponent<HSysLabel>().simpleSetText(total.ToString());
	}

	/// <summary>
	/// Serves both the tiles and their copies in the top slots, matched by data. Releasing a picked
	/// index removes it from its slot, except in the tutorial. Otherwise the release fills the
	/// first free slot, shows that power-up's intro and reprices.
	/// </summary>
	void HandleButtonSignalRelease (FButton obj)
	{
		for(int i = 0;i < topButtons.Length;i++){
			if(topButtons[i] != null && topButtons[i].data == obj.data){
				if(tutorial){
					return;
				}
				topButtons[i].RemoveFromContainer();
				topButtons[i] = null;
				// obj may be the slot copy rather than the tile, so the original tile is found by
				// data to restore its unpressed image.
				for(int j = 0;j < buttons.Count;j++){
					if(buttons[j].data == obj.data){
						buttons[j].sprite.SetElementByName("img_bg_popup_21.png");
						FSoundManager.PlaySound("sfx_button_click1");
						break;
					}
				}
				selectedCount -= 1;
				updatePrice();
				return;
			}
		}
		
		if(selectedCount < 3){
			if(tutorial){
				// The tutorial accepts only the tile whose index equals fingerStep. The first two
				// accepted tiles slide the finger 126 right. The third kills its bob tween, so two
				// tweens do not drive y at once, moves it to the start button and starts bobbing
				// again.
				if(fingerStep != (int)obj.data){
					return;
				}else{
					fingerStep += 1;
					if(fingerStep == 3){
						finger.MoveToTop();
						Go.killAllTweensWithTarget(finger);
						Go.to(finger, 0.5f, new GoTweenConfig().floatProp("x", next.x + finger.width / 2).floatProp("y", next.y - finger.height / 2).onComplete(delegate(AbstractGoTween obj2) {
							Go.to(finger, 0.4f, new GoTweenConfig().floatProp("y", finger.y + 10).setIterations(-1, GoLoopType.PingPong));
						}));
					}else{
						finger.MoveToTop();
						Go.to(finger, 0.5f, new GoTweenConfig().floatProp("x", finger.x + 126));
					}

				}
			}
			selectedCount += 1;

			for(int i = 0;i < topButtons.Length;i++){
				if(topButtons[i] == null){
					// The slot copy gets the same data and handler, so tapping it runs the removal
					// branch at the top of this method.
					FButton b = new FButton("powerup_" + obj.data + ".png");
					b.x = topPositions[i].x;
					b.y = topPositions[i].y;
					b.data = obj.data;
					b.SignalRelease += HandleButtonSignalRelease;
					AddChild(b);

					topButtons[i] = b;
					int index = (int)obj.data;
					if(Application.systemLanguage == SystemLanguage.Chinese){
						textfield.GetComponent<HSysLabel>().simpleSetText("说明：" + Settings.powerUpTexts[index]);
					}else{
						textfield.GetComponent<HSysLabel>().simpleSetText("Intro: " + Settings.powerUpTextsEng[index]);
					}
					FSoundManager.PlaySound("sfx_button_click1");
					updatePrice();
					
					return;
				}

			}

		}
		// Reached only when all three slots are full and the released tile was not already picked.
		if(selectedCount == 3){
			Popup popup = new Popup(true, "e_2.png", true);
			AddChild(popup);		
		}
	}


	void HandleButtonSignalPress (FButton obj)
	{
		// Highlights only while a slot is free and, in the tutorial, only on the tile the finger
		// points to.
		if(selectedCount == 3){
			return;
		}

		if(tutorial && fingerStep != (int)obj.data){
			return;
		}

		obj.sprite.SetElementByName("img_bg_popup_20.png");
	}
	/// <summary>
	/// The Unity label objects are not container children, so they are destroyed here; the finger's
	/// endless tween is also killed.
	/// </summary>
	public override void HandleRemovedFromStage ()
	{
		for(int i = 0;i < prices.Count;i++){
			GameObject.Destroy(prices[i]);
		}

		if(finger != null){
			Go.killAllTweensWithTarget(finger);
		}

		GameObject.Destroy(textfield);
		GameObject.Destroy(spending);
		base.HandleRemovedFromStage();
	}
}
