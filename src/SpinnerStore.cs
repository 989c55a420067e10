/*
 * Builds a store page with the coin total, four purchase buttons and a back button. Each purchase
 * button stores its index 0 to 3 in data, and its release starts an in-app purchase built from
 * that index. Back waits 0.1 seconds behind a progress message, then goes to Intro if
 * Core.instance.HttpGetTime() returns false, and to Spinner with prev otherwise.
 */
using UnityEngine;

public class SpinnerStore : FContainer {

	public SpinnerStore(string prev){
		FSprite bg = new FSprite("bg.png");
		AddChild(bg);
		
		FSprite bottom = new FSprite("img_ui_bottom.png");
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
		AddChild(coinTitle);
		
		HLabel coin = new HLabel("number_coin_big", Functions.LoadData("coin"));
		coin.setAlign("right");
		coin.y = 358;
		coin.x += 190;
		AddChild(coin);

		FSprite introb = new FSprite(Functions.Localized("d-2.png"));
		introb.y += introb.height / 2;
		introb.y -= 264;


		AddChild(introb);

		for(int i = 0;i < 4;i++){
			HButton button = new HButton(Functions.Localized("button_iapbuy.png"));
			// Buttons step down 112 from y 140: index 0 sits at 140 and index 3 at 140 - 336 =
			// -196.
			button.y -= i * 112;
			button.y += 140;
			button.x += 206;
			button.data = i;
			button.SignalRelease += HandleButtonSignalRelease;
			AddChild(button);
		}

		
		FSprite board = new FSprite("img_bg_popup_4.png");
		board.y += board.height / 2 - 376;
		board.x += board.width / 2 - 152;
		AddChild(board);


		HButton back = new HButton(Functions.Localized("button_start_fanhui.png"));
		back.y = board.y + 4;
		back.x = board.x;
		back.SignalRelease += delegate(FButton obj) {
			Core.showMBProgress("Connecting to Server ...");
			Core.instance.DelayToExecute(0.1f, delegate {
				if(!Core.instance.HttpGetTime()) {
					Core.instance.GoToPage(new Intro());
				}else{
					Core.instance.GoToPage(new Spinner(prev));
				}
				Core.closeMBProgress();
			});
		};
		AddChild(back);


		// On 9x16 only the top bar, coin label and coin title move up 56, and the bottom bar down
		// 56; the buy buttons and back stay put.
		if(Settings.is_9x16){
			top.y += 56;
			bottom.y -= 56;
			coin.y += 56;
			coinTitle.y += 56;
		}
	}

	/// <summary>
	/// The product id is the fixed prefix plus the button's index 0 to 3.
	/// </summary>
	void HandleButtonSignalRelease (FButton obj)
	{
		string iapid = "com.pridelio.fangkuai.s" + obj.data;
		Core.IAPPurchase (iapid);
	}
}
