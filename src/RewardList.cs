/*
 * Builds a static reward page showing the coin total and a single button. After a 0.1 second delay
 * behind a progress message, the button opens Spinner with prev when Core.instance.HttpGetTime()
 * returns true, and Spinner with "intro" otherwise.
 */
using UnityEngine;

public class RewardList : FContainer {

	public RewardList(string prev){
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


		FSprite back = new FSprite("d-3.png");
		back.y += back.height / 2 - 360;
		AddChild(back);


		HButton start = new HButton(Functions.Localized("button_start_fanhui.png"));
		start.y -= 277;
		start.SignalRelease += delegate(FButton obj) {
			Core.showMBProgress("Connecting to Server ...");
			// closeMBProgress runs inside the delayed callback after either branch, so the message
			// stays up until the next page is chosen.
			Core.instance.DelayToExecute(0.1f, delegate {
				if(Core.instance.HttpGetTime()) {
					Core.instance.GoToPage(new Spinner(prev));
				}else{
					Core.instance.GoToPage(new Spinner("intro"));
				}
				Core.closeMBProgress();
			});
		};
		AddChild(start);


		if(Settings.is_9x16){
			top.y += 56;
			bottom.y -= 56;
			coin.y += 56;
			coinTitle.y += 56;
		}
	}
}
