/*
 * A popup that shows a countdown built from the saved "energyTime" value, with a buy button that
 * opens the mall and a no button that returns to the map or just closes. The countdown is drawn by
 * a native-font text component on its own GameObject. That component is created only after the buy
 * sprite joins a render layer, so its queue can sit above that sprite, and Update is hooked at
 * that point. Other buttons are blocked while the popup is on stage.
 */
using System;
using UnityEngine;

public class energyPopup : FContainer
{
	
	private SysFontText timerText;
	/// <summary>
	/// Created with the popup itself, not when it is shown, and destroyed in
	/// HandleRemovedFromStage.
	/// </summary>
	private GameObject timerObject = new GameObject("timerObj");
	
	public energyPopup(bool shouldBackToMap)
	{
	 	scale = Settings.spriteScale;
		FSprite bg = new FSprite("bg.png");
		bg.shader = FShader.halfBlack;
		bg.scale /= Settings.spriteScale;
		AddChild(bg);

		FSprite board = new FSprite("img_bg_popup2.png");
		AddChild(board);

		FSprite title = new FSprite(Functions.Localized("img_bg_popup2_03.png"));
		title.y += 92;
		AddChild(title);
		
		FSprite timer = new FSprite(Functions.Localized("img_bg_popup2_07.png"));
		timer.y += timer.height / 2;
		timer.x -= timer.width / 2;
		AddChild(timer);

		HButton noButton = new HButton(Functions.Localized("img_bg_popup2_13.png"));
		noButton.y -= 98;
		noButton.x += 110;
		noButton.data = "no";
		noButton.SignalRelease += delegate(FButton obj) {
			if (shouldBackToMap)
			{
				Core.instance.GoToPage(new Map());
			} else {
				RemoveFromContainer();
			}
		};
		AddChild(noButton);

		HButton buy = new HButton(Functions.Localized("img_bg_popup2_11.png"));
		buy.y -= 98;
		buy.x -= 110;
		buy.data = "yes";
		buy.SignalRelease += delegate(FButton obj) {
			Core.instance.GoToPage(new Mall("map"));
		};
		AddChild(buy);

		
		buy.sprite.HandleFRenderLayerAddedCallback = delegate {
			timerText = timerObject.AddComponent<SysFontText>();
			// Adding 3000 to the buy sprite's depth keeps the text drawn after the popup's
			// sprites.
			timerText.renderQueue = buy.sprite.depth + 3000;
			timerText.FontName = "Helvetica-Bold";
			timerText.FontSize = 24;
			timerText.Alignment = SysFont.Alignment.Center;
			timerText.Pivot = SysFontText.PivotAlignment.Center;
			timerText.transform.position = new Vector3(120 * Settings.spriteScale, timer.y * Settings.spriteScale, 0);
			Futile.instance.SignalUpdate += Update;
		};
		
	}
	
	private void Update() {

		DateTime lastTime = Convert.ToDateTime(Functions.LoadData("energyTime"));
		DateTime now = System.DateTime.Now;
		
		// Minutes left in a 30-minute window from the saved time. If 12.5 minutes have passed,
		// 17.5 remain, shown as 17:30.
		double timeSpan = 30 - (now - lastTime).TotalMinutes;
		// Seconds left in the current minute of the countdown, 59 down to 0.
		int seconds = (int)(timeSpan * 60) % 60;
		int minutes = Mathf.FloorToInt((float) timeSpan);

		if(timerText != null) {
			// Once the window has passed, the display holds at 0:00.
			if(timeSpan < 0) {
				timerText.Text = "0:00";	
			} else {
				timerText.Text = minutes + ":" + ((seconds < 10) ? "0" + seconds : "" + seconds);
			}
		}
	
	}
	
	public override void HandleAddedToStage ()
	{
		Futile.buttonsTouchable = false;
		base.HandleAddedToStage ();
	}
	
	public override void HandleRemovedFromStage ()
	{
		Futile.buttonsTouchable = true;
		Futile.instance.SignalUpdate -= Update;
		// Destroying the timer object also removes the text component.
		GameObject.DestroyImmediate(timerObject);
		
		base.HandleRemovedFromStage ();
	}
}
