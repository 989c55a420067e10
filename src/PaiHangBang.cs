/*
 * Builds the ranking page: a coin display, buttons leading to the store, spinner, power-up and
 * intro pages, and a nested ScrollView listing players. The ScrollView merges seven fixed entries,
 * chosen by the player's best score, with the friend list or a single "Me" entry. It sorts them by
 * score, highest first, and lays out one row every 96 units. Dragging moves the container, with
 * resistance past its limits, and release either tweens it back or starts a decaying glide. A
 * late-update handler keeps the separate name and score objects aligned with the container, and
 * tapping a challenge button sends a challenge and removes that button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class PaiHangBang : FContainer {
	private HButton daily;
	public PaiHangBang()
	{
		FSprite bg = new FSprite("bg.png");
		AddChild(bg);
		
		FSprite bottom = new FSprite("img_ui_bottom.png");
		bottom.y -= bg.textureRect.height/2;
		bottom.y += bottom.height/2;
		AddChild(bottom);
		
		FSprite top = new FSprite("img_ui_top.png");
		top.y += bg.textureRect.height/2;
		top.y -= top.height/2;
		AddChild(top);
		
		FSprite scoreCard = new FSprite("img_bg_popup_10.png");
		scoreCard.y += scoreCard.height/2 + 312;
		scoreCard.x += scoreCard.width/2 - 272;
		AddChild(scoreCard);
		
		HLabel coin = new HLabel("number_coin_big", Functions.LoadData("coin"),10);
		coin.setAlign("right");
		coin.y = 358f;
		coin.x += 140;
		AddChild(coin);
		
		HButton plus = new HButton("button_plus1.png");
		plus.y += plus.sprite.height/2 + 312;
		plus.x += plus.sprite.width/2 + 168;
		plus.SignalRelease += (FButton obj) => {
			Core.instance.GoToPage(new IAP("paihangbang"));
		};
		AddChild(plus);
		
		FSprite vipBG = new FSprite("img_bg_popup_8.png");
		vipBG.y += vipBG.height/2 - 152;
		AddChild(vipBG);
		
		daily = new HButton(Functions.Localized("c_06.png"));
		daily.y += daily.sprite.height/2 - 272;
		// Shows progress and waits 0.1 s before checking HttpGetTime. If that is false, a popup is
		// added to this page and nothing else happens; otherwise the page goes to Spinner and the
		// indicator is closed.
		daily.SignalRelease += (FButton obj) => {
			Core.showMBProgress("Connecting to Server ...");
			Core.instance.DelayToExecute(0.1f, () => {
				if(!Core.instance.HttpGetTime()) {
					Popup p = new Popup(true, "c_13.png", true);
					AddChild(p);
					Debug.Log("No connection");
					return;
				}
				Core.instance.GoToPage(new Spinner("paihangbang"));
				Core.closeMBProgress();
			});
		};
		AddChild(daily);
		
		FSprite tankBG = new FSprite("img_bg_popup_24.png");
		tankBG.y += tankBG.height/2 - 376;
		tankBG.x += tankBG.width/2 - 164;
		AddChild(tankBG);
		
		
		HButton tank = new HButton(Functions.Localized("img_bg_popup_5.png"));
		tank.scale = 0.9f;
		tank.y = tankBG.y - 2;
		tank.x = tankBG.x - 4;
		tank.SignalRelease += (FButton obj) => {
			Core.instance.GoToPage(new PowerUpInterface("paihangbang"));
		};
		AddChild(tank);
		
		HButton back = new HButton("img_bg_popup_7.png");
		back.y += back.sprite.height/2 - 376;
		back.x += back.sprite.width/2 - 264;
		back.SignalRelease += (FButton obj) => {
			Core.instance.GoToPage(new Intro());
		};
		AddChild(back);
		
		// During the tutorial the back button's sprite is shrunk to zero size so it isn't seen,
		// and the power-up button moves to the centre.
		if(PlayerPrefs.GetString("tutorial") == "on") {
			back.sprite.width = 0;
			back.sprite.height = 0;
			tankBG.x = 0;
			tank.x = 4;
		}
		
		// The scroll view is created only once the back sprite joins a render layer, because
		// SetMask needs that layer's material render queue, which does not exist before then.
		back.sprite.HandleFRenderLayerAddedCallback = () => {
		    ScrollView scrollView = new ScrollView();
		    AddChild(scrollView);
		    scrollView.SetMask(back.sprite._renderLayer._gameObject.renderer.material.renderQueue);
		};
		
		if(Settings.is_9x16) {
			top.y += 56;
			bottom.y -= 56;
			coin.y += 56;
			plus.y += 56;
			scoreCard.y += 56;
			back.y -= 36;
			tankBG.y -= 36;
			tank.y -= 36;
		}
	}

	public override void HandleRemovedFromStage() {
		base.HandleRemovedFromStage();
	}
	
	/// <summary>
	/// The container's y runs from top (0) to bottom (the row count times 96, minus 392); a larger
	/// y shifts the list up to reveal later rows.
	/// </summary>
	class ScrollView : FContainer, FSingleTouchableInterface
	{
	    bool isScrolling = false;
	    List<float> speedArray;
	    float speed,top,bottom;
	    /// <summary>
	    /// During the glide, speed loses 1/drag of itself each frame.
	    /// </summary>
	    float drag = 10f;
	    Rect touchRect;
	    GameObject topCulling = new GameObject();
	    GameObject bottomCulling = new GameObject();
		/// <summary>
		/// labels and scores are plain GameObjects outside the container's display tree; pos holds
		/// each row's base y for repositioning them.
		/// </summary>
		List<GameObject> labels = new List<GameObject>();
		List<GameObject> scores = new List<GameObject>();
		List<Vector2> pos = new List<Vector2>();
		List<FSprite> buttons = new List<FSprite>();
		private string meGCScore;
	    
	    public ScrollView()
	    {
	        Futile.touchManager.AddSingleTouchTarget(this);
	        // Touches count only inside x -259..261 and y -146..288.
	        touchRect = new Rect(-259, -146, 520, 434);

	        // Any mode other than classic reads the survival score; Convert.ToInt64 throws on text
	        // that is not a number.
	        long myScore = Settings.gameMode == "classic" ? Convert.ToInt64(Functions.LoadData("classicScore")) : Convert.ToInt64(Functions.LoadData("survivalScore"));


	        Dictionary<string,long> localItems = new Dictionary<string,long>();
	        
	        // The two tiers exclude each other, so each key is added once: scores of 5000 to 50000
	        // below a best of 50000, and 80000 to 300000 from 50000 upward.
	        if(myScore < 50 * 1000) {
	        	localItems.Add("James",50 * 1000);
	        	localItems.Add("Linda",40 * 1000);
	        	localItems.Add("Mary",30 * 1000);
	        	localItems.Add("Michael",20 * 1000);
	        	localItems.Add("Emily",10 * 1000);
	        	localItems.Add("William",8 * 1000);
	        	localItems.Add("David",5 * 1000);
	        }
	        if(myScore >= 50 * 1000) {
	        	localItems.Add("James",300 * 1000);
	        	localItems.Add("Linda",250 * 1000);
	        	localItems.Add("Mary",200 * 1000);
	 			localItems.Add("Michael",180 * 1000);
	        	localItems.Add("Emily",120 * 1000);
	        	localItems.Add("William",100 * 1000);
	        	localItems.Add("David",80 * 1000);
	        }
           	
           	bool showChallenge = false;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
            	showChallenge = Core.shouldEnableChallenge();
            }
            

			List<GCPlayer> finalList = new List<GCPlayer>();
			for(int i = 0; i < localItems.Count;i++) {
				GCPlayer nameObj = new GCPlayer();
				nameObj.playerName = localItems.ElementAt(i).Key;
				nameObj.playerScore = localItems.ElementAt(i).Value.ToString();
				finalList.Add(nameObj);
			}            
           	
           	// A non-empty friend list is appended instead of a "Me" entry; the player's own row is
           	// then found by matching GCPlayerID.
           	List<GCPlayer> friendList = Settings.gameMode == "classic" ? Core.instance.classicFriendList : Core.instance.survivalFriendList;
            bool friendExist = friendList.Count != 0;
            if(friendExist) {
            	friendList.ForEach((obj) => {
	            	finalList.Add(obj);
				});
            } else {
	        	finalList.Add(new GCPlayer{playerName = "Me", playerScore = myScore.ToString()});
            }
            

            // Sorts by parsed score, highest first; a score string that is not a number throws
            // here.
            finalList.Sort(delegate(GCPlayer x, GCPlayer y) {
                    long num1 = Convert.ToInt64(x.playerScore);
                    long num2 = Convert.ToInt64(y.playerScore);
                    return num2.CompareTo(num1);
                });
               
            float initDist = 224;
           	List<HLabel> paihangdigits = new List<HLabel>();
           	int charaCount = 1;
            for (int i = 0; i < finalList.Count; i++)
            {	            
                string avatarID = string.Empty;
            	string playerName = finalList[i].playerName;

	            // Row i sits at y = 224 - 96i, so row 3 is at -64. Even rows always get a
	            // background, switched to c_10 for the player's own row; odd rows get one only
	            // when they are the player's own. Either way the own row is highlighted.
	            if (i % 2 == 0)
	            {
	                FSprite a = new FSprite("c_11.png");
	                a.y -= i * 96;
	                a.y += initDist;
	                AddChild(a);
	                if (playerName == "Me")
	                    a.SetElementByName("c_10.png");
	                if(friendExist) {
		                if(Core.instance.GCPlayerID == finalList[i].playerID)
		                	a.SetElementByName("c_10.png");
	                }
	            }
	            else {
	                if (playerName == "Me" || (friendExist && Core.instance.GCPlayerID == finalList[i].playerID) ) {
	                    FSprite a = new FSprite("c_10.png");
	                    a.y -= i * 96;
	                    a.y += initDist;
	                    AddChild(a);
	                }

	            }
	            
	            // Entries with a playerID share one avatar resource. The others take portraits
	            // numbered from 1 in list order, counting only rows without an ID.
	            if(finalList[i].playerID != null) {
	            	avatarID = "Images/img_topavatar";
	            } else {
	            	avatarID = "chahead" + charaCount + ".png";
	            	charaCount++;
	            }
	            	
	            FSprite avatar = new FSprite(avatarID);
	            avatar.width = 48;
	            avatar.height = 48;
	            avatar.y -= i * 96;
	            avatar.x -= 142;
	            avatar.y += initDist;
	            AddChild(avatar);
	            // With friends present, each avatar gets its own shader index so its material can
	            // take that entry's texture once a render layer exists. Entries with no texture
	            // keep the sprite image.
	            if(friendExist) {
		            avatar.shader = new FShader("Avatar", Shader.Find("Unlit Transparent Vertex Colored"), FShader.nextShaderIndex++);
		            Texture2D tex = finalList[i].texture;
		            if(tex != null) {
		            	avatar.HandleFRenderLayerAddedCallback = () => {
		            		avatar._renderLayer._gameObject.renderer.material.mainTexture = tex;
						};
		            }
		            
	            }

				// Without friends, the "Me" row shows the selected character's portrait.
				if(playerName == "Me" && (!friendExist)) {
					avatar.SetElementByName("chahead" + Functions.LoadData("selectedCharacter") + ".png" );
				}
	            
	            // Rank numbers start at 1. They are collected here and added after the loop so
	            // they draw above the row backgrounds.
	            HLabel digit = new HLabel("number_paihang",(i+1).ToString());
	            digit.x = avatar.x - 100;
	            digit.y = avatar.y;
	            paihangdigits.Add(digit);
		        
		        // Challenge buttons appear only with friends, challenges enabled and a playerID.
		        // The player's own row instead stores its score in meGCScore and drops its button.
		        if(friendExist && showChallenge && finalList[i].playerID != null) {
		        	FSprite btn = new FSprite("button_challenge.png");
			        btn.x = avatar.x;
			        btn.y = avatar.y - 10;
			        btn.data = finalList[i].playerID;
			        buttons.Add(btn);
			        if(playerName == "Me" || Core.instance.GCPlayerID == finalList[i].playerID) {
			        	// Initialize MyScore
			        	meGCScore = finalList[i].playerScore;
			        	buttons.Remove(btn);
			        }
	            }

	            
				// The name and score labels are world-positioned GameObjects, scaled 10x: names
				// are left-anchored at x -70 and scores right-anchored at x 230. Only their y
				// changes later.
				GameObject name = new GameObject();
				HSysLabel nameSL = name.AddComponent<HSysLabel>();
				nameSL.alignment = TextAlignment.Left;
				nameSL.anchor = TextAnchor.MiddleLeft;
				nameSL.maxLength = 19;
				nameSL.setText(playerName);
				nameSL.fontSize = 26;
				nameSL.setShader(Shader.Find("SysFont/Unlit Transparent"));
				name.transform.position = new Vector3(-70, avatar.y , 0);
				name.transform.localScale = new Vector3(10, 10, 0);
								
				string scoreContent = finalList[i].playerScore;
				
				GameObject score = new GameObject();
				HSysLabel scoreSL = score.AddComponent<HSysLabel>();
				scoreSL.alignment = TextAlignment.Right;
				scoreSL.anchor = TextAnchor.MiddleRight;
				scoreSL.maxLength = 19;
				scoreSL.setText(scoreContent);
				scoreSL.fontSize = 26;
				scoreSL.setShader(Shader.Find("SysFont/Unlit Transparent"));
				score.transform.position = new Vector3(230, avatar.y , 0);
				score.transform.localScale = new Vector3(10, 10, 0);
				score.renderer.material.color = new Color32(255,247,153,255);

	            // bottom grows by 96 per row and loses 392 after the loop; with 8 rows the largest
	            // y is 768 - 392 = 376.
	            bottom += 96;
	            scores.Add(score);
	            labels.Add(name);
	            pos.Add(new Vector2(0 , avatar.y));
	        }


			for(int i = 0; i < paihangdigits.Count ;i++) {
		        AddChild(paihangdigits[i]);
			}


			for(int i = 0; i < buttons.Count ;i++) {
	        	AddChild(buttons[i]);
			}	        
			   
	        top = 0;
	        bottom -= 392;
	        
	        // On late update each frame the labels follow the container's y, including while it is
	        // tweening.
	        Futile.instance.SignalLateUpdate += HandleFutileinstanceSignalUpdate;
	    }
	    
	    /// <summary>
	    /// Adds two HDepthMask objects that share the same size (half the screen width by a quarter
	    /// of the screen height) and render queue, both facing -z. One sits at y 529 and the other
	    /// at y -374.
	    /// </summary>
	    public void SetMask(int rendererQueue)
	    {
	        HDepthMask mask1 = topCulling.AddComponent<HDepthMask>();
	        mask1.type = "up";
	        mask1.width = Futile.screen.halfWidth;
	        mask1.height = Futile.screen.halfHeight/2;
	        mask1.renderQueue = rendererQueue;
	        topCulling.transform.forward = new Vector3(0,0,-1);
	        topCulling.transform.position = new Vector3(0,529 ,-1);
	        
	        
	        HDepthMask mask = bottomCulling.AddComponent<HDepthMask>();
	        mask.width = mask1.width;
	        mask.height = mask1.height;
	        mask.renderQueue = mask1.renderQueue;
	        mask.transform.forward = mask1.transform.forward;
	        mask.transform.position = new Vector3(0,-187 * 2,-1);
	    }
	    
	    

	    
	    /// <summary>
	    /// A label's y is the container's y plus the row's base y; for example, a container y of
	    /// 100 and row 3's base of -64 give 36.
	    /// </summary>
	    void HandleFutileinstanceSignalUpdate()
	    {
			for(int i = 0; i < labels.Count ;i++) {
				float tempy = y + pos[i].y;
				labels[i].transform.position = new Vector3(labels[i].transform.position.x , tempy, 0);
				scores[i].transform.position = new Vector3(scores[i].transform.position.x , tempy, 0);
			}
	    }
	    
	    #region FSingleTouchableInterface implementation
	    /// <summary>
	    /// The touch is claimed only inside touchRect and while buttons are touchable. Buttons
	    /// under the finger are highlighted, any glide is stopped and the samples are reset.
	    /// isScrolling starts false, so a touch that never moves counts as a tap.
	    /// </summary>
	    public bool HandleSingleTouchBegan(FTouch touch)
	    {
	        if (touchRect.Contains(touch.position) && Futile.buttonsTouchable)
			{

				for(int i = 0, l = buttons.Count ; i < l; i++) {
					if(buttons[i] != null) {
						Vector2 localPos = buttons[i].GlobalToLocal(touch.position);
						if(buttons[i].textureRect.Contains(localPos)) {
							buttons[i].shader = FShader.bloom2;
							FSoundManager.PlaySound("sfx_button_click1");
						}
					}
				}
				Futile.instance.SignalUpdate -= Update;
	            speedArray = new List<float>();
	            speed = 0;
	            isScrolling = false;
	            return true;
			}
			            
            return false;
	    }
	    
	    public void HandleSingleTouchMoved(FTouch touch)
	    {
	        if(touch.deltaPosition.y != 0)
	            isScrolling  = true;
	        // Past either limit, the container moves a quarter of the finger's movement and that
	        // movement is not sampled, so overscroll adds nothing to the glide.
	        if(y > bottom || y < top) {
	            y += touch.deltaPosition.y / 4;
	        } else {
	            y += touch.deltaPosition.y;
	            speedArray.Add(touch.deltaPosition.y);
	        }
	        
	    }      
	    
	    public void HandleSingleTouchEnded(FTouch touch)
	    {
	    	// Taps only. A tapped button sends a challenge on iPhone, then is removed and set to
	    	// null rather than taken out of the list, which keeps the indices and count stable for
	    	// the loops.
	    	if (!isScrolling) {
		        for(int i = 0, l = buttons.Count ; i < l; i++) {
					if(buttons[i] != null) {
						Vector2 localPos = buttons[i].GlobalToLocal(touch.position);
						if(buttons[i].textureRect.Contains(localPos)) {
							if(Application.platform == RuntimePlatform.IPhonePlayer) {
								string leaderBoardId = Settings.gameMode == "classic" ? "com.pridelio.fangkuai.highscore" : "com.pridelio.fangkuai.survival";
								Core.GCChallenge(leaderBoardId, (string)buttons[i].data, meGCScore);
							}
							buttons[i].RemoveFromContainer();
							buttons[i] = null;
							FSoundManager.PlaySound("sfx_button_click1");
						}
					}
				}
	    	}
			
	        // Clears the highlight from every remaining button.
	        for(int i = 0, l = buttons.Count ; i < l; i++) {
				if(buttons[i] != null) {
					buttons[i].shader = FShader.Normal;
				}
			}
	        // Out of range, the container tweens back to the nearer limit over 0.25 s. Otherwise
	        // the average of the sampled deltas becomes the glide speed: samples of 30, 20 and 10
	        // give 20.
	        if(y < top) {
	        	Go.to(this,0.25f,new GoTweenConfig().floatProp("y",top).setUpdateType(GoUpdateType.LateUpdate).setEaseType(GoEaseType.QuadOut) );
	        } else if(y > bottom) {
	        	Go.to(this,0.25f,new GoTweenConfig().floatProp("y",bottom).setUpdateType(GoUpdateType.LateUpdate).setEaseType(GoEaseType.QuadOut) );
	        } else {
		        speed = 0;
		        for (int i = 0; i < speedArray.Count; i++)
		            speed += speedArray[i];
		        speed /= speedArray.Count;
		        Futile.instance.SignalUpdate += Update;
	        }
	    }
	    
	    public void HandleSingleTouchCanceled(FTouch touch)
	    {
	    }
	    #endregion
	    
	    /// <summary>
	    /// Stops the glide and tweens back once a limit is passed. Otherwise y moves by speed and
	    /// speed drops by a tenth: a speed of 20 moves y by 20, then 18, then 16.2.
	    /// </summary>
	    void Update()
	    {
	    	isScrolling = true;
	        if(y > bottom) {
	            speed = 0;
	            Futile.instance.SignalUpdate -= Update;
	        	Go.to(this,0.25f,new GoTweenConfig().floatProp("y",bottom).setUpdateType(GoUpdateType.LateUpdate).setEaseType(GoEaseType.QuadOut) );
	            return;
	        }
	        if(y < top) {
	            speed = 0;
	            Futile.instance.SignalUpdate -= Update;
	        	Go.to(this,0.25f,new GoTweenConfig().floatProp("y",top).setUpdateType(GoUpdateType.LateUpdate).setEaseType(GoEaseType.QuadOut) );
	            return;
	        }
	        
	        if(speed < 0) {
	            y += speed;
	            speed -= speed/drag;
	        }
	        else if(speed > 0) {
	            y += speed;
	            speed -= speed/drag;
	        }
	    }
	    
	    /// <summary>
	    /// The name and score objects and both masks are not children of this container, so they
	    /// are destroyed explicitly here, along with removing both signal handlers and the touch
	    /// target.
	    /// </summary>
	    public override void HandleRemovedFromStage()
	    {
	        Futile.instance.SignalUpdate -= Update;
	        Futile.instance.SignalLateUpdate -= HandleFutileinstanceSignalUpdate;
	        Futile.touchManager.RemoveSingleTouchTarget(this);
	        for(int i = 0; i < labels.Count; i++) {
				UnityEngine.Object.Destroy(labels[i]);
	        	UnityEngine.Object.Destroy(scores[i]);
			}
	        if(speedArray != null)
	            speedArray.Clear();
	        
	        UnityEngine.Object.Destroy(topCulling);
	        UnityEngine.Object.Destroy(bottomCulling);
	        
	        
	        base.HandleRemovedFromStage();
	    }
	}

}
