/// <summary>
/// The game's button made from element names; the one-name button clicks with "sfx_button_click1".
/// </summary>
public class HButton : FButton {
	public HButton(string elementName) : base(elementName, elementName, null, "sfx_button_click1") {
	}

	public HButton(string upElementName, string downElementName, string clickSoundName) : base(upElementName, downElementName, null, clickSoundName) {
	}

	// Draws the button's sprite with the popup camera.
	public bool usePopupCamera {
		get { return sprite.usePopupCamera; }
		set { sprite.usePopupCamera = value; }
	}
}
