/*
 * Builds the shop page: background, coin total, a plus button that opens IAP, an optional
 * free-coin button, a back button and a scrolling item list. HScrollView does its own hit testing
 * through the single-touch interface. It tags each item sprite with its item number and acts on
 * touch end. Coin items deduct from the stored coin total and add energy or item counts, while
 * higher-numbered items go through the store. When coins run short, a Popup's yes button replaces
 * the page with IAP, passing along Mall's prev.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Mall : FContainer {
    public string _prev;
    private MallContainter mallContainter;
    public HLabel coin;
	public Mall(string prev) {
		_prev = prev;
        FSprite bg = new FSprite ("bg.png");
        AddChild (bg);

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

		HButton plus = new HButton("button_plus1.png");
        plus.y += plus.sprite.height / 2 + 312f;
        plus.x += plus.sprite.width / 2 + 168f;
        plus.SignalRelease += delegate(FButton obj) {
            Core.instance.GoToPage(new IAP(_prev));
        };
        AddChild(plus);

        #region free coin
        FSprite szBg = null;
        HButton button = null;
        // The free-coin button exists only on iPhone with offer walls enabled. Otherwise szBg and
        // button stay null, which the 9:16 adjustment below checks.
        if (Application.platform == RuntimePlatform.IPhonePlayer && Core.isOfferWallsEnabled()) {
            szBg = new FSprite("img_bg_popup_4.png");
            szBg.y = szBg.height / 2 - 376f;
            szBg.x = szBg.width / 2 - 152f;
            AddChild(szBg);

            button = new HButton(Functions.Localized("button_freecoin.png"));
            button.y = szBg.y + 4f;
            button.x = szBg.x - 4f;
            button.SignalRelease += delegate(FButton obj) {
                Core.showOfferWalls();
            };
            AddChild(button);
        }
        #endregion

        HButton quit = new HButton("img_bg_popup_7.png");
        quit.y = quit.sprite.height / 2 - 376f;
        quit.x = quit.sprite.width / 2 - 264f;
        quit.SignalRelease += HandleBackSignalRelease;
        AddChild(quit);

        HScrollView hsc = new HScrollView();
        AddChild(hsc);

        if (Settings.is_9x16) {
            top.y += 56f;
            lower.y -= 56f;
            coin.y += 56f;
            plus.y += 56f;
            bgPopup.y += 56f;
            quit.y -= 36f;
            if(szBg != null){
                szBg.y -= 36f;
                button.y -= 36f;
            }
        }
	}

    private void HandleBackSignalRelease(FButton obj) {
        obj.SignalRelease -= HandleBackSignalRelease;
        // Only prev "intro" returns to Intro; any other value, including null, returns to the map.
        if (_prev == "intro") {
            Core.instance.GoToPage(new Intro());
        } else {
            Core.instance.GoToPage(new Map());
        }
    }

    //item container
    private class HScrollView : FContainer, FSingleTouchableInterface {
        private bool isScrolling;
        private float drag = 5f;
        private List<float> speedArray;
        private float speed;
        
        private Rect touchRect;
        private float maxHeight;

        private GameObject topCulling = new GameObject();
        private GameObject bottomCulling = new GameObject();

        private Popup popup;
        private HLabel[] amounts = new HLabel[3];
        private string[] prices = new string[]{ "300", "100", "200", "500", "2000" };
        private List<FSprite> buttons = new List<FSprite>();

        public HScrollView() {

            // Touches start only inside this rect: x from −267.4 to 266.6, y from −252.3 to 283.7.
            touchRect = new Rect(-267.4f, -252.3f, 534f, 536f);
            Futile.touchManager.AddSingleTouchTarget(this);
            // Builds item numbers 3, 5, 6, 7 and 8, skipping 4. Item 3 uses the "get" button art,
            // the rest the buy art.
            for (int i = 3; i < 9; i++) {
                if (i == 4) {
                    continue;
                }

                string itemKey = "button_get1.png";
                if (i != 3) {
                    itemKey = "button_iapbuy.png";
                }

                FSprite buyButton = new FSprite(Functions.Localized(itemKey));
                // Row y is 582 − 112·i, plus 112 for items above 4 to close the gap left by item
                // 4. Item 3 sits at 246, item 5 at 134 and item 8 at −202.
                buyButton.y -= i * 112f;
                buyButton.y += 246;
                buyButton.y += 336f;
                buyButton.x += 206f;
                // This item number is what HandleSingleTouchEnded passes to
                // HandleButtonSignalRelease.
                buyButton.data = i;

                if(i > 4){
                    buyButton.y += 112f;
                }

                FSprite shopItem = new FSprite(Functions.Localized("mall_" + (i + 1) + ".png"));
                shopItem.y = buyButton.y;
                AddChild(shopItem);

                buyButton.y += 4;

                // Items 5 and above get a buy button only while their stored "item-(i+1)" count is
                // 0. Only sprites in buttons are hit tested.
                if (i >= 5) {
                    int bought = Convert.ToInt16(Functions.LoadData("item-" + (i + 1)));
                    if (bought == 0) {
                        AddChild(buyButton);
                        buttons.Add(buyButton);
                    }
                } else {
                    AddChild(buyButton);
                    buttons.Add(buyButton);
                }

                if (i < 3) {
                    amounts[i] = new HLabel("number_goal", Functions.LoadData("item-" + (i + 1)));
                    amounts[i].y -= i * 112f;
                    amounts[i].y += 224;
                    amounts[i].x -= 196;
                    AddChild(amounts[i]);
                }

                if (i >= 5) {
                    int bought = Convert.ToInt16(Functions.LoadData("item-" + (i + 1)));
                    if (bought == 1) {
                        buyButton.RemoveFromContainer();
                    }
                }
                // Overwritten on each pass, so it ends with the last item's value: −(−202) − 190 =
                // 12.
                maxHeight = shopItem.y * -1 - 190f;
            }
        }

        /// <summary>
        /// Places two depth-mask objects above and below the list, half the screen wide and a
        /// quarter of its height tall. Their heights depend on is_9x16, and both use the given
        /// render queue.
        /// </summary>
        public void SetMask(int rendererQueue) {
            HDepthMask topMask = topCulling.AddComponent<HDepthMask>();
            topMask.width = Futile.screen.halfWidth;
            topMask.height = Futile.screen.halfHeight / 2;
            topMask.renderQueue = rendererQueue;
            topCulling.transform.forward = new Vector3(0, 0, -1);
            topCulling.transform.position = new Vector3(0, Settings.is_9x16 ? 586f : 542f, -1);

            HDepthMask bottomMask = bottomCulling.AddComponent<HDepthMask>();
            bottomMask.width = topMask.width;
            bottomMask.height = topMask.height;
            bottomMask.renderQueue = topMask.renderQueue;
            bottomMask.transform.forward = topMask.transform.forward;
            bottomMask.transform.position = new Vector3(0, Settings.is_9x16 ? -539f : -495f, -1);
        }

        public void HandleButtonSignalRelease(int item) {
            // Items 5 and above are store products named by item + 1, so item 6 buys suffix "7".
            // Lower items are paid in coins at prices[item].
            if (item >= 5) {
                string itemId = (item + 1).ToString();
                Core.IAPPurchase("com.pridelio.fangkuai.mao" + itemId);
            } else {
                long coin = Convert.ToInt64(Functions.LoadData("coin"));
                int price = Convert.ToInt16(prices[item]);
                // With too few coins a Popup is shown instead. Touches on the list stay blocked
                // until no clears popup or yes replaces the page.
                if (coin < price) {
                    popup = new Popup(false, "text_coinzero.png", true);
                    popup.yes.SignalRelease += HandlePopupyesSignalRelease;
                    popup.no.SignalRelease += delegate(FButton obj) {
                        popup = null;
                    };
                    popup.scale = Settings.spriteScale;
                    Core.instance.page.AddChild(popup);
                } else {
                    // Example: with 2500 coins, item 4 costs prices[4] = 2000, saves 500 and adds
                    // 5 energy. Item 3 costs 500 for 1 energy.
                    coin -= price;
                    Functions.SaveData("coin", coin.ToString());
                    if (item < 3) {
                        int buyCount = Convert.ToInt16(Functions.LoadData("item-" + (item + 1)));
                        buyCount += 1;
                        Functions.SaveData("item-" + (item + 1), buyCount.ToString());
                        amounts[item].text = buyCount.ToString();
                    } else if (item == 3) {
                        int energy = Convert.ToInt16(Functions.LoadData("energy"));
                        energy += 1;
                        Functions.SaveData("energy", energy.ToString());
                    } else if (item == 4) {
                        int energy = Convert.ToInt16(Functions.LoadData("energy"));
                        energy += 5;
                        Functions.SaveData("energy", energy.ToString());
                    }
                    (Core.instance.page as Mall).coin.text = coin.ToString();
                }
            }
        }

        public void HandlePopupyesSignalRelease(FButton obj) {
            obj.SignalRelease -= HandlePopupyesSignalRelease;
            // Removing the scroll view runs its HandleRemovedFromStage, which releases the touch
            // target and mask objects before IAP opens with Mall's prev.
            popup.RemoveFromContainer();
            RemoveFromContainer();
            string prev = (Core.instance.page as Mall)._prev;
            Core.instance.GoToPage(new IAP(prev));
        }

        #region Touchable Interface
        public bool HandleSingleTouchBegan(FTouch touch) {
            // Begins only inside touchRect, with no popup open and buttons touchable; returning
            // true takes the touch. Any button under the finger gets bloom3 and a click, and the
            // scroll state is reset.
            if (touchRect.Contains(touch.position) && popup == null && Futile.buttonsTouchable) {
                for (int i = 0, j = buttons.Count; i < j; i++) {
                    if (buttons[i] != null) {
                        Vector2 p = buttons[i].GlobalToLocal(touch.position);
                        if (buttons[i].textureRect.Contains(p)) {
                            buttons[i].shader = FShader.bloom3;
                            FSoundManager.PlaySound("sfx_button_click1");
                        }
                    }
                }
                speedArray = new List<float>();
                speed = 0;
                isScrolling = false;
                return true;
            }
            return false;
        }

        public void HandleSingleTouchMoved(FTouch touch) {
        }

        /// <summary>
        /// A purchase fires for each button containing the release point, wherever the touch began.
        /// Afterwards every button's shader is reset to Normal.
        /// </summary>
        public void HandleSingleTouchEnded(FTouch touch) {
            for (int i = 0, j = buttons.Count; i < j; i++) {
                if (buttons[i] != null) {
                    Vector2 p = buttons[i].GlobalToLocal(touch.position);
                    if (buttons[i].textureRect.Contains(p)) {
                        HandleButtonSignalRelease((int)buttons[i].data);
                        FSoundManager.PlaySound("sfx_button_click1");
                    }
                }
            }
            for (int i = 0, j = buttons.Count; i < j; i++) {
                if (buttons[i] != null) {
                    buttons[i].shader = FShader.Normal;
                }
            }
        }

        public void HandleSingleTouchCanceled (FTouch touch) {}
        #endregion

        private void Update() {
        }

        public override void HandleRemovedFromStage() {
            // Destroys both mask objects and unregisters from the touch manager, so a removed list
            // no longer receives touches.
            UnityEngine.Object.Destroy(topCulling);
            UnityEngine.Object.Destroy(bottomCulling);
            Futile.touchManager.RemoveSingleTouchTarget(this);
            Futile.instance.SignalUpdate -= Update;
            base.HandleRemovedFromStage();
        }
    }

    //Mall main container
    private class MallContainter : FContainer{
        private HLabel coin;
        private Popup popup;
        private GameObject maskUp = new GameObject();
        private GameObject maskDown = new GameObject();

        public MallContainter(){}

		private void HandleBuySignalRelease(FButton obj)
		{
			// Unsubscribes itself, then opens IAP with the current page's prev; that page must be
			// a Mall.
			obj.SignalRelease -= HandleBuySignalRelease;
			string prev = (Core.instance.page as Mall)._prev;
			Core.instance.GoToPage(new IAP(prev));
		}

		public override void HandleRemovedFromStage()
		{
            // Both mask objects are destroyed immediately when the container leaves the stage.
            GameObject.DestroyImmediate(maskUp);
            GameObject.DestroyImmediate(maskDown);
			base.HandleRemovedFromStage();
		}
    }
}
