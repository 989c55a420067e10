/*
 * A prize wheel overlay: a dimmed backdrop, a container holding the wheel art and a start button,
 * and a close button. Pressing start takes 100 coins from saved data and picks a prize in
 * getValue. It then spins the fg sprite to that prize's angle over ten seconds, grants the prize
 * and plays a reveal. Update plays a tick each time the wheel passes 30 degrees. The constructor
 * blocks other buttons and hooks Update, and HandleRemovedFromStage unhooks it.
 */
using System;

public class ZhuanPan : FContainer
{
	
	private int itemIndex;
	private FSprite fg;
	/// <summary>
	/// Absolute rotation at which the last tick sound played. Each spin resets it to 0.
	/// </summary>
	private int fixedValueForSound = 0;
	
	public ZhuanPan()
	{
		FSprite halfblack = new FSprite("bg.png");
		halfblack.width *= 2;
		halfblack.height *= 2;
		halfblack.shader = FShader.halfBlack;
		halfblack.HandleFRenderLayerAddedCallback = delegate {
			halfblack._renderLayer._gameObject.renderer.material.color = new UnityEngine.Color(0, 0, 0, 0.7f);
		};
		AddChild(halfblack);
		
		FContainer zhuanpan = new FContainer();
		zhuanpan.scale = Settings.spriteScale;
		zhuanpan.y += 20 * Settings.spriteScale;
		
		FSprite bg = new FSprite("zhuanpan_bg.png");
		zhuanpan.AddChild(bg);
		
		fg = new FSprite("zhuanpan_fg.png");
		zhuanpan.AddChild(fg);
		
		FSprite dot = new FSprite("zhuanpan_dot.png");
		zhuanpan.AddChild(dot);
		
		FSprite pointer = new FSprite("zhuanpan_pointer.png");
		zhuanpan.AddChild(pointer);
		
		HButton start = new HButton(Functions.Localized("zhuanpan_start.png"));
		start.data = "yes";
		start.SignalRelease += delegate(FButton obj) {
			fixedValueForSound = 0;
			
			// Coins are stored as a string. Below 100, a popup offering the mall is shown and the
			// wheel closes without charging.
			long c = Convert.ToInt64(Functions.LoadData("coin"));
			if (c < 100) {
				Popup p = new Popup(false, "text_coinzero.png", true);
				p.scale = Settings.spriteScale;
				p.yes.SignalRelease += delegate(FButton obj2) {
					Core.instance.GoToPage(new Mall("map"));
				};
				Core.instance.page.AddChild(p);
				RemoveFromContainer();
				return;
			}
			
			c -= 100;
			Functions.SaveData("coin", c.ToString());
			
			// Resetting to 0 makes the tween end exactly at the chosen angle. The target is
			// negative, so the wheel turns the opposite way by eight full turns plus the slot
			// angle.
			fg.rotation = 0f;
			start.isVisible = false;
			start.isEnable = false;
			float goRotate = getValue();
			
			Go.to(fg, 10f, new GoTweenConfig().floatProp("rotation", goRotate * -1)
				.setEaseType(GoEaseType.QuintOut)
				.onComplete(delegate(AbstractGoTween tween){
					FSoundManager.PlaySound("success-1");
					
					FSprite prize;
					// These index groups must match the bands drawn in getValue. Indices 2 to 4
					// share one band, so 2 grants 200 coins and 3 or 4 grant a diamond item.
					if (itemIndex == 0) {
						prize = new FSprite("parts_coin500.png");
						Core.instance.gainAmount("coin", 500);
					} else if (itemIndex == 1) {
						prize = new FSprite("parts_Lightning.png");
						Core.instance.gainAmount("item-1", 1);
					} else if (itemIndex == 2) {
						prize = new FSprite("parts_coin200.png");
						Core.instance.gainAmount("coin", 200);
					} else if (itemIndex >= 3 && itemIndex <= 4) {
						prize = new FSprite("parts_Diamond.png");
						Core.instance.gainAmount("item-3", 1);
					} else if (itemIndex >= 5 && itemIndex <= 7) {
						prize = new FSprite("parts_Frozen.png");
						Core.instance.gainAmount("item-2", 1);
					} else if (itemIndex == 8) {
						prize = new FSprite("parts_coin100.png");
						Core.instance.gainAmount("coin", 100);
					} else {
						prize = new FSprite("parts_coin50.png");
						Core.instance.gainAmount("coin", 50);
					}
					
					
					
					FSprite star = new FSprite("img_fx_light.png");
					zhuanpan.AddChild(star);
					
					prize.scale = 0f;
					zhuanpan.AddChild(prize);
					
					Go.to(prize, 0.8f, new GoTweenConfig().setDelay(0.25f)
						.floatProp("scale", 1f)
						.floatProp("alpha", 1f)
						.setEaseType(GoEaseType.BackOut));
					
					Go.to(star, 1.6f, new GoTweenConfig().floatProp("rotation", 360f)
						.setIterations(1, GoLoopType.RestartFromBeginning)
						.onComplete(delegate(AbstractGoTween tween2){
							Go.to(star, 0.75f, new GoTweenConfig().floatProp("alpha", 0f));
							
							Go.to(prize, 0.75f, new GoTweenConfig().floatProp("alpha", 0f).onComplete(delegate(AbstractGoTween tween3){ 
								// The start button comes back only after the reveal has faded.
								start.isVisible = true;
								start.isEnable = true;
								star.RemoveFromContainer();
								prize.RemoveFromContainer();
							}));
					}));
					
			}));
		};		
		zhuanpan.AddChild(start);
		
		FSprite bonus = new FSprite(Functions.Localized("zhuanpan_03.png"));
		bonus.y += bg.height / 1.8f;
		zhuanpan.AddChild(bonus);
		
		AddChild(zhuanpan);
		
		HButton closeButton = new HButton("button_close.png");
		closeButton.scale = Settings.spriteScale;
		closeButton.y += 380 * Settings.spriteScale;
		closeButton.x += 270 * Settings.spriteScale;
		closeButton.data = "no";
		closeButton.SignalRelease += delegate(FButton obj) {
			// A running tween on fg means a spin is in progress, so closing is ignored until it
			// ends.
			if (Go.tweensWithTarget(fg, false).Count == 0) {
					Futile.buttonsTouchable = true;
					RemoveFromContainer();
			}
		};
		if (Settings.is_9x16) {
			closeButton.y += 56 * Settings.spriteScale;
		}
		AddChild(closeButton);
		
		Futile.buttonsTouchable = false;
		Futile.instance.SignalUpdate += Update;
	}
	
		
	private float getValue() {
		// randValue is 0 to 99, giving 1% for index 0, 5% for index 1, 20% for 2 to 4, 30% for 5
		// to 8 and 44% for 9 to 11. For example, 30 falls in 26 to 55 and Range(5, 9) may return
		// 5, giving 2880 + 120 = 3000 degrees.
		int randValue = UnityEngine.Random.Range(0, 100);
		float goal = 360 * 8;
		
		// 12 slots of 30 degrees. angles maps itemIndex to its slot angle: index 0 lands at 300
		// degrees and index 1 at 0.
		float diff = 360 / 12;
		float[] angles = {diff * 10, diff * 0, 
			diff * 5, diff * 2, diff * 7, diff * 4, diff * 9, diff * 11,
			diff * 6, diff * 1, diff * 3, diff * 8};
			
		if (randValue == 0) {
			itemIndex = 0;
		} else if (randValue > 0 && randValue <= 5) {
			itemIndex = 1;
		} else if (randValue > 5 && randValue <= 25) {
			itemIndex = UnityEngine.Random.Range(2, 5);
		} else if (randValue > 25 && randValue <= 55) {
			itemIndex = UnityEngine.Random.Range(5, 9);
		} else {
			itemIndex = UnityEngine.Random.Range(9, 12);
		}
		
		return goal + angles[itemIndex];
	}

	private void Update() {
		// Rotation is negative while spinning, hence the absolute value. At -95 after a tick at
		// 61, v is 95 and 95 - 61 >= 30 plays the next tick.
		int v = Math.Abs(UnityEngine.Mathf.RoundToInt(fg.rotation));
		
		if (v - fixedValueForSound >= 360 / 12) {
			fixedValueForSound = v;
			FSoundManager.PlaySound("Synth_cs_cursor_wav.aax_0000");
		}
	}
	
	public override void HandleRemovedFromStage ()
	{
		Futile.instance.SignalUpdate -= Update;
		base.HandleRemovedFromStage ();
	}
}
