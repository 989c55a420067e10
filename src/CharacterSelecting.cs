/*
 * Builds the character-selection page: a framed background, the saved coin count, a 3×5 grid of
 * character buttons and a back button that returns to the page named by the prev string. The
 * nested SelectingInterface marks the characters listed in the comma-separated unlockedCharacters
 * value and stores the tapped one in _selected. On Done it either saves that character as
 * selectedCharacter or opens a popup whose yes button spends 10000 coins, sending the player to
 * the Mall when coins are short. Both classes choose the next page from Settings.gameMode and the
 * prev string. The outer page moves the inner Done button after the inner class has built it, and
 * the 9x16 layout shifts elements again.
 */
using System;
using UnityEngine;

public class CharacterSelecting : FContainer
{
	public string _prev = string.Empty;

	public CharacterSelecting(string prev)
	{
		_prev = prev;

		FSprite	bg	= new FSprite("bg.png");
		AddChild(bg);

		FSprite bottom = new FSprite("img_ui_bottom.png");
		// Moves the sprite's centre down half the background height, then up half its own height,
		// so the two bottom edges meet; with a 1136-tall background and a 100-tall bar, y = -568 +
		// 50 = -518.
		bottom.y -= bg.textureRect.height / 2;
		bottom.y += bottom.height / 2;
		AddChild(bottom);

		FSprite topLine = new FSprite("img_ui_top.png");
		// Mirror of the bottom bar: the top edge of this sprite lines up with the top edge of the
		// background.
		topLine.y += bg.textureRect.height / 2;
		topLine.y -= topLine.height / 2;
		AddChild(topLine);

		FSprite pointerBg = new FSprite("img_bg_popup_10.png");
		pointerBg.y += pointerBg.height / 2;
		pointerBg.y += 312;

		AddChild(pointerBg);

		HLabel coin = new HLabel("number_coin_big", Functions.LoadData("coin"));
		coin.setAlign("right");
		coin.y = 358;
		coin.x += 190;
		AddChild(coin);

		FSprite doteBg = new FSprite("img_bg_popup_4.png");
		// Offsetting by half the size puts this sprite's bottom edge at -376 and its left edge at
		// -152.
		doteBg.y += doteBg.height / 2 - 376;
		doteBg.x += doteBg.width / 2 - 152;
		AddChild(doteBg);
		
		SelectingInterface s  = new SelectingInterface(prev);
		s.y += 28;
		AddChild(s);

		// _done sits in s's coordinates while doteBg sits in this page's, and s is raised by 28,
		// so on screen the button lands at doteBg.y + 4.
		s._done.y = doteBg.y - 24;
		s._done.x = doteBg.x - 4;

		HButton	back	= new HButton("img_bg_popup_7.png");
		back.y += back.sprite.height / 2 - 376;
		back.x += back.sprite.width / 2 - 264;
		back.SignalRelease += HandleBackSignalRelease;

		AddChild(back);

		// Pushes the top and bottom edges 56 further out and lowers the bottom controls by 36;
		// _done gets the same -36 as doteBg so the two stay aligned.
		if(Settings.is_9x16)
		{
			bottom.y -= 56;
			topLine.y += 56;
			back.y -= 36;
			coin.y += 56;
			pointerBg.y += 56; 
			doteBg.y -= 36;
			s._done.y -= 36;
		}
	}

	private void HandleBackSignalRelease(FButton obj)
	{
		// The handler is detached before routing, so further back taps do nothing, even when _prev
		// matches none of the values below.
		obj.SignalRelease -= HandleBackSignalRelease;
		
		// Intro opens this page with null, so null leads back to Intro; the two powerup values
		// reopen PowerUpInterface with the text after the prefix.
		if(_prev == "map")
		{
			Core.instance.GoToPage(new Map());
		}
		else if(_prev == null)
		{
			Core.instance.GoToPage(new Intro());
		}
		else if(_prev == "powerup_paihangbang")
		{
			Core.instance.GoToPage(new PowerUpInterface("paihangbang"));
		}
		else if(_prev == "powerup_map")
		{
			Core.instance.GoToPage(new PowerUpInterface("map"));
		}
	}

	class SelectingInterface : FContainer
	{
		/// <summary>
		/// Unlocked ids kept as strings; buttons store int ids and are compared through ToString.
		/// </summary>
		private string[] CharactersSeq;

		private FSprite wordsPlease;
		/// <summary>
		/// Zero means nothing has been picked; grid ids start at 1.
		/// </summary>
		private int _selected = 0;
		public HButton _done;
		private FSprite avater;
		private FSprite desc;

		Popup popup1;
		private string _prev = null;

		//大拇哥
		private FSprite finger;

		public SelectingInterface(string prev)
		{			
			_prev = prev;

			FSprite character_bg = new FSprite("bg_charselecting.png");
			character_bg.y -= 166;
			AddChild(character_bg);
			
			FSprite btn = new FSprite("button_cha_lock.png");

			// For example, "1,3" splits into {"1","3"}, so only buttons 1 and 3 count as unlocked.
			string unlocked = Functions.LoadData("unlockedCharacters");
			CharactersSeq = unlocked.Split(',');

			int characterId = 0;

			//完成按钮
			_done = new HButton(Functions.Localized("button_done1.png"));

			// A provisional position; CharacterSelecting overwrites _done's x and y after
			// construction.
			_done.y -= btn.height * 2.88f;
			_done.data = "done";
			_done.SignalRelease += Handle_doneSignalRelease;
			AddChild(_done);


			// Ids run 1 to 15, row by row. Column centres are i*w - 280 + w/2: with w = 112 they
			// fall at -224, -112, 0, 112 and 224. Row 0 sits at 2h and each later row is one
			// button height lower.
			for(int j = 0; j < 3; j++)
			{
				for(int i = 0; i < 5; i++)
				{
					characterId ++;
					
					HButton b = new HButton("button_cha_lock.png");
					b.x += i * btn.width - 280 + btn.width / 2;
					b.y -= j * btn.height;
					b.y += btn.height * 2;
					b.data = characterId;
					b.SignalRelease += HandleCharButtonSignalRelease;
					
					string btname = "button_cha_lock.png";
					
					// The head sprite is added before its button, so it draws beneath it.
					for(int k = 0; k < CharactersSeq.Length; k ++)
					{
						if(CharactersSeq[k] == characterId.ToString())
						{
							btname = "button_cha_unlock.png";
							FSprite cha = new FSprite("chahead" + characterId + ".png");
							cha.x = b.x - 4;
							cha.y = b.y + 4;
							AddChild(cha);
						}
					}

					b.sprite.SetElementByName(btname);					
					
					AddChild(b);
				}
			}

			wordsPlease = new FSprite(Functions.Localized("text_playerselect.png"));
			wordsPlease.y -= wordsPlease.height * 2.4f;
			AddChild(wordsPlease);

			avater = new FSprite("nhead2n.png");
			avater.isVisible = false;
			avater.y = wordsPlease.y;
			avater.x -= 142;
			AddChild(avater);

			desc = new FSprite("text_cha_1.png");
			desc.isVisible = false;
			desc.y = wordsPlease.y;
			desc.x += 96;
			AddChild(desc);

			// The pointer appears only in tutorial mode and bobs 10 units up and down forever
			// (iterations -1, ping-pong).
			if(PlayerPrefs.GetString("tutorial") == "on")
			{
				finger = new FSprite("finger.png");
				finger.x -= 158;
				finger.y = 158;
				
				Go.to(finger, 0.4f, new GoTweenConfig().floatProp("y", finger.y + 10).setIterations(-1, GoLoopType.PingPong));
				
				AddChild(finger);
			}
		}
		
		private void Handle_doneSignalRelease(FButton obj)
		{
			// A saved "0" means no character has been chosen yet; Intro uses the same check to
			// send players here.
			int current = Convert.ToInt16(Functions.LoadData("selectedCharacter"));

			// The first choice is saved without checking the cNb unlock flag and leads only to Map
			// or Game.
			if(_selected != 0 && current == 0)
			{
				Functions.SaveData("selectedCharacter", _selected.ToString());
				if(Settings.gameMode == "guanka")
				{
					Core.instance.GoToPage(new Map());
				}
				else
				{
					Core.instance.GoToPage(new Game());
				}
				return;
			}

			// With _selected still 0, Done does nothing.
			if(_selected != 0 )
			{
				if(_selected != current)
				{
					// The per-character unlock flag is stored under "c" + id + "b", for example
					// c3b.
					bool isUnlocked = Functions.LoadData("c" + _selected + "b") == "true";
					
					if(isUnlocked)
					{
						Functions.SaveData("selectedCharacter", _selected.ToString());
						
						if(Settings.gameMode == "guanka")
						{
							Core.instance.GoToPage(new Map());
						}
						else if(_prev == "powerup_paihangbang")
						{
							Core.instance.GoToPage(new PowerUpInterface("paihangbang"));
						}
						else if(_prev == "powerup_map")
						{
							Core.instance.GoToPage(new PowerUpInterface("map"));
						}
						else
						{
							Core.instance.GoToPage(new Game());
						}
					}
					else
					{
						popup1 = new Popup(false, "text_changetip.png", true, "character");
						popup1.yes.SignalRelease += HandlePopupyesSignalRelease;
						AddChild(popup1);
					}
				}
				else
				{
					if(Settings.gameMode == "guanka")
					{
						Core.instance.GoToPage(new Map());
					}
					else if(_prev == "powerup_paihangbang")
					{
						Core.instance.GoToPage(new PowerUpInterface("paihangbang"));
					}
					else if(_prev == "powerup_map")
					{
						Core.instance.GoToPage(new PowerUpInterface("map"));
					}
					else
					{
						Core.instance.GoToPage(new Game());
					}
					return;
				}
			}
		}
		
		private void HandlePopupyesSignalRelease (FButton obj)
		{
			// Detached first, so one popup cannot charge the price twice.
			obj.SignalRelease -= HandlePopupyesSignalRelease;

			long c = Convert.ToInt64(Functions.LoadData("coin"));

			// Below 10000 coins, the purchase popup is replaced by one whose yes button opens the
			// Mall, passing "map" in guanka mode and "intro" otherwise.
			if(c < 10000)
			{
				popup1.RemoveFromContainer();

				Popup popup2 = new Popup(false, "text_coinzero.png", true);

				popup2.yes.SignalRelease += delegate(FButton obj2) {
					Core.instance.GoToPage(new Mall(Settings.gameMode == "guanka" ? "map" : "intro"));
					return;
				};

				AddChild(popup2);
			}
			else
			{
				// For example, 12500 coins become 2500; the choice and its unlock flag are then
				// saved before the page changes.
				c = c - 10000;
				Functions.SaveData("coin", c.ToString());

				Functions.SaveData("selectedCharacter", _selected.ToString());
				Functions.SaveData("c" + _selected + "b", "true");

				if(Settings.gameMode == "guanka")
				{
					Core.instance.GoToPage(new Map());
				}
				else if(_prev == "powerup_paihangbang")
				{
					Core.instance.GoToPage(new PowerUpInterface("paihangbang"));
				}
				else if(_prev == "powerup_map")
				{
					Core.instance.GoToPage(new PowerUpInterface("map"));
				}
				else
				{
					Core.instance.GoToPage(new Game());
				}

				return;
			}
		}
			
		
		/// <summary>
		/// Restores the unlocked image on every listed character button, which clears any earlier
		/// "selected" image. _done also passes the exact HButton type check, but its data "done"
		/// matches no id, so it is left alone.
		/// </summary>
		private void resetButtonStatus()
		{
			for(int i = 0, l = GetChildCount(); i < l; i ++)
			{
				FNode c = GetChildAt(i);
				
				if(c.GetType() == typeof(HButton))
				{
					for(int k = 0; k < CharactersSeq.Length; k ++)
					{
						if(c.data.ToString() == CharactersSeq[k])
						{	
							FButton x = (FButton)c;
							x.sprite.SetElementByName("button_cha_unlock.png");
						}
					}
				}
			}
		}

		private void HandleCharButtonSignalRelease(FButton obj)
		{
			string idx = obj.data.ToString();
			bool owned = false;
			
			// Only ids in the unlocked list react to a tap.
			for(int k = 0; k < CharactersSeq.Length; k ++)
			{
				if(idx == CharactersSeq[k])
				{
					owned = true;
				}
			}
			
			if(owned)
			{
				if(finger != null)
				{
					Go.killAllTweensWithTarget(finger);
					// Moves the pointer 50 right and 50 up from _done, then starts the endless bob
					// again from the new y.
					Go.to(finger, 0.6f, new GoTweenConfig().floatProp("x", _done.x + 50).floatProp("y", _done.y - 50).onComplete(delegate(AbstractGoTween obj2) {
						Go.to(finger, 0.4f, new GoTweenConfig().floatProp("y", finger.y + 10).setIterations(-1, GoLoopType.PingPong));
					}));
				}

				resetButtonStatus();
				
				obj.sprite.SetElementByName("button_cha_selected.png");
				
				// This id also builds the avatar name nhead{id}n.png and the description
				// text_cha_{id}.png.
				_selected = Convert.ToInt16(idx);
				
				_done.sprite.SetElementByName(Functions.Localized("button_done2.png"));

				wordsPlease.isVisible = false;

				avater.SetElementByName("nhead" + _selected + "n.png");
				avater.isVisible = true;

				desc.SetElementByName("text_cha_" + _selected + ".png");
				desc.isVisible = true;
			}
		}

		public override void HandleRemovedFromStage ()
		{
			// The bobbing tween loops forever, so it is stopped when the page leaves the stage.
			if(finger != null)
			{
				Go.killAllTweensWithTarget(finger);
			}

			base.HandleRemovedFromStage ();
		}
	}
}
