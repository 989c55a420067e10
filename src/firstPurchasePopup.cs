/// <summary>
/// A popup drawn through a second camera. The constructor clones the scene's FutileCamera, limits
/// it to one layer, clears only depth and gives it depth 100 so it draws over the main view, and
/// marks each sprite to use it. index picks which pair of localized text images appears; values
/// other than 1 to 4 show no text. The yes button closes the popup. While it is on stage other
/// buttons are blocked, and removal restores them and destroys the cloned camera.
/// </summary>
public class firstPurchasePopup : FContainer
{
	public HButton yes;
	public HButton no;
	private UnityEngine.GameObject popupCamera;
	
	public firstPurchasePopup(int index)
	{
		UnityEngine.GameObject mainCamera = UnityEngine.GameObject.Find("FutileCamera");
		popupCamera = (UnityEngine.GameObject) UnityEngine.GameObject.Instantiate(mainCamera);
		popupCamera.name = "PopupCamera";
		// This camera draws only objects on the layer named "Water".
		popupCamera.camera.cullingMask = 1 << UnityEngine.LayerMask.NameToLayer("Water");
		// A near plane of -200 and a far plane of 200 cover content on both sides of the camera's
		// z position.
		popupCamera.camera.near = -200f;
		popupCamera.camera.far = 200f;
		// Clearing only depth keeps the main camera's image underneath as the backdrop.
		popupCamera.camera.clearFlags = UnityEngine.CameraClearFlags.Depth;
		popupCamera.camera.depth = 100f;
		FSprite bg = new FSprite("bg.png");
		bg.width *= 2;
		bg.height *= 2;
		bg.shader = FShader.halfBlack;
		bg.usePopupCamera = true;
		AddChild(bg);
		
		FSprite popup = new FSprite("img_bg_popup.png");
		popup.usePopupCamera = true;
		AddChild(popup);
		
		FSprite button1 = new FSprite("img_bg_popupbutton_one.png");
		button1.y -= 100;
		button1.usePopupCamera = true;
		AddChild(button1);

		yes = new HButton(Functions.Localized("button_ok.png"));
		yes.y -= 98;
		yes.data = "yes";
		yes.SignalRelease += HandleYesSignalRelease;
		yes.usePopupCamera = true;
		AddChild(yes);
		
		
		// Indices 1 and 2 left-align their text at x -200. Indices 3 and 4 center it and share the
		// same title image.
		if(index == 1) {
			FSprite text = new FSprite(Functions.Localized("img_bg_popup5_03.png"));
		text.anchorX = 0;
		text.usePopupCamera = true;
		text.x -= 200;
		text.y += 100;
		AddChild(text);
		FSprite text2 = new FSprite(Functions.Localized("img_bg_popup5_05.png"));
		text2.anchorX = 0;
		text2.usePopupCamera = true;
		text2.x = text.x;
		text2.y += 30;
		AddChild(text2);
		} else if(index == 2) {
			FSprite text = new FSprite(Functions.Localized("img_bg_popup4_03.png"));
		text.anchorX = 0;
		text.usePopupCamera = true;
		text.x -= 200;
		text.y += 100;
		AddChild(text);
		FSprite text2 = new FSprite(Functions.Localized("img_bg_popup4_05.png"));
		text2.anchorX = 0;
		text2.usePopupCamera = true;
		text2.x = text.x;
		text2.y += 30;
		AddChild(text2);
		} else if(index == 3) {
			FSprite text = new FSprite(Functions.Localized("img_bg_popup6_03.png"));
		text.y += 100;
		text.usePopupCamera = true;
		AddChild(text);
		FSprite text2 = new FSprite(Functions.Localized("img_bg_popup7_07.png"));
		text2.usePopupCamera = true;
		text2.y += 30;
		AddChild(text2);
		} else if(index == 4) {
			FSprite text = new FSprite(Functions.Localized("img_bg_popup6_03.png"));
		text.y += 100;
		text.usePopupCamera = true;
		AddChild(text);
		FSprite text2 = new FSprite(Functions.Localized("img_bg_popup6_07.png"));
		text2.usePopupCamera = true;
		text2.y += 30;
		AddChild(text2);
		}
	}

	private void HandleNoSignalRelease (FButton obj)
	{
		obj.SignalRelease -= HandleNoSignalRelease;
		RemoveFromContainer();
	}

	private void HandleYesSignalRelease (FButton obj)
	{
		// Unsubscribing before removal makes a repeated release run this handler once only.
		obj.SignalRelease -= HandleYesSignalRelease;
		RemoveFromContainer();
	}
	
	public override void HandleAddedToStage ()
	{		
		Futile.buttonsTouchable = false;
		base.HandleAddedToStage ();
	}

	public override void HandleRemovedFromStage ()
	{
		Futile.buttonsTouchable = true;
		// DestroyImmediate removes the cloned camera at once, so it stops drawing before the next
		// frame.
		UnityEngine.GameObject.DestroyImmediate(popupCamera);
		base.HandleRemovedFromStage ();
	}
}
