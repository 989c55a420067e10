/*
 * Shows the coin purchase page: the shared background and coin total, five store-purchase buttons,
 * and a quit button that returns to the page named by prev. The constructor clears
 * Futile.buttonsTouchable and HandleRemovedFromStage sets it back, so the flag stays false while
 * this page is on stage. UpdateCoin re-reads the stored coin total into the label.
 */
using System;
using UnityEngine;

public class IAP:FContainer{
	public string _prev;
	public HLabel coin;
	public IAP(string prev){
        Futile.buttonsTouchable = false;
		_prev = prev;
        FSprite bg = new FSprite("bg.png");
        AddChild(bg);

        FSprite lower = new FSprite("img_ui_bottom.png");
        lower.y -= bg.textureRect.height / 2;
        lower.y += lower.height / 2;
        AddChild(lower);

        FSprite top = new FSprite("img_ui_top.png");
        top.y += bg.textureRect.height / 2;
        top.y -= top.height / 2;
        AddChild(top); 

        FSprite bgPopup = new FSprite("img_bg_popup_10.png");
        bgPopup.y = bgPopup.height / 2;
        bgPopup.y += 312f;
        bgPopup.x = bgPopup.width / 2 - 272;
        AddChild(bgPopup);

        coin = new HLabel("number_coin_big", Functions.LoadData("coin"), 10);
        coin.setAlign("right");
        coin.y = 358;
        coin.x += 140;
        AddChild(coin);
		
        IAPContainer iapContainer = new IAPContainer();
        iapContainer.y += 24;
        AddChild(iapContainer);
        #region 退出
        HButton quit = new HButton("img_bg_popup_7.png");
        quit.y = quit.sprite.height / 2 - 376f;
        quit.x = quit.sprite.width / 2 - 264f;
        quit.data = "yes";
        // prev decides where quit goes. "paihangbang" and "setup" open those pages. "powerup"
        // removes this overlay and refreshes the current page, which must then be a
        // PowerUpInterface. Any other value opens Mall with the same prev.
        quit.SignalRelease += delegate(FButton obj) {
			if(_prev =="paihangbang")
			{
				Core.instance.GoToPage(new PaiHangBang());
			}
			else if(_prev =="setup")
			{
				Core.instance.GoToPage(new Setup(null));
			}
			else if(_prev == "powerup"){
				RemoveFromContainer();
				(Core.instance.page as PowerUpInterface).enableLabels();
				(Core.instance.page as PowerUpInterface).coin.text = GM.getCoin ().ToString();
			} else {
				Core.instance.GoToPage(new Mall(_prev));
			}
		};

		AddChild(quit);
        #endregion
		
        if (Settings.is_9x16) {
            top.y += 56f;
            lower.y -= 56f;
            coin.y += 56f;
            bgPopup.y += 56f;
            quit.y -= 36f;
        }
        checkFirstPurchase();
		// Stored on Core so that purchase callbacks can reach UpdateCoin.
		Core.instance.iapCache = this;
	}
	
	public void UpdateCoin(){
		coin.text = Functions.LoadData("coin");
	}
	
	private void checkFirstPurchase(){
        // The first-purchase popup is added on top only when the stored "showAD" value is exactly
        // "true".
        if (Functions.LoadData("showAD") == "true") {
            firstPurchasePopup first = new firstPurchasePopup(1);
            first.scale = Settings.spriteScale;
            AddChild(first);
		}
	}

    public override void HandleRemovedFromStage() {
        Futile.buttonsTouchable = true;
        base.HandleRemovedFromStage();
    }

    private class IAPContainer : FContainer {
        public IAPContainer() {

            FSprite bg = new FSprite(Functions.Localized("d-1.png"));
            AddChild(bg);

            // Product suffixes for the five buttons, top to bottom; each button carries its entry
            // in sprite.data.
            int[] mapping = new int[]{0,1,3,68,98};
            
            for (int i = 0; i < 5; i++) {
                HButton button = new HButton(Functions.Localized("button_iapbuy.png"));
                // Rows are 112 units apart starting at 226, giving y = 226, 114, 2, −110 and −222.
                button.y -= i * 112;
                button.y += 226;
                button.x += 206;
                button.SignalRelease += HandleButtonSignalRelease;
                button.data = "yes";
                button.sprite.data = mapping[i]; //cat index
                AddChild(button);
            }
        }
        
        private void HandleButtonSignalRelease(FButton obj) {
            int suffix = Convert.ToInt16(obj.sprite.data);
            string itemId = suffix.ToString();
            // Suffix 3 is doubled into "33"; other suffixes are used as is, so 68 gives "68" and 0
            // gives "0", appended to the fixed product prefix.
            if(suffix == 3){
                itemId = itemId + itemId;
            }
			Core.IAPPurchase("com.pridelio.fangkuai.mao"+itemId);
        }
    }
}
