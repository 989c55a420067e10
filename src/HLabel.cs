/*
 * Shows a string of digits as a row of sprites cut from one horizontal strip image of _charNum
 * equal cells. A constructor first slices the strip into one element per cell: Init does this for
 * a standalone image and InitWithAtlas for an element already in an atlas. updateText then builds
 * one sprite per character, and setAlign lays the sprites out. Assigning text reuses the existing
 * sprites when the length is unchanged and rebuilds them when it differs.
 */
using System;
using System.Collections.Generic;

public class HLabel : FContainer
{
	protected string _align = "left";
	protected string _text = string.Empty;
	protected int _charNum = 10;
	private FAtlasElement[] characterArray;
	private float eachCharacterWidth;
	private List<FSprite> seq = new List<FSprite>();
	private string _imageName;
	protected bool _isInAtlas;
	public float textureHeight;
	
	public HLabel (string imageName, string text)
	{
		this.characterArray = new FAtlasElement[10];
		this._charNum = 10;
		this._imageName = imageName;
		Init();
		updateText(text);	
	}
	
	public HLabel (string imageName, string text, int charNum)
	{
		this.characterArray = new FAtlasElement[charNum];
		this._charNum = charNum;
		this._imageName = imageName;
		Init();
		updateText(text);	
		
	}
	
	public HLabel (string imageName, string text, int charNum, bool isInAtlas)
	{
		this.characterArray = new FAtlasElement[charNum];
		this._charNum = charNum;
		this._imageName = imageName;
		this._isInAtlas = isInAtlas;
		InitWithAtlas();
		updateText(text);	
		
	}
	
	public float width {
		// Row width is one cell width times the number of sprites, so three characters of 20
		// pixels give 60.
		get { return this.eachCharacterWidth * seq.Count; }
	}
	
	public string text {
		get { return this._text; }
		set
		{
			if (this._text != value) {
				this._text = value;
				setText ();
			}
		}
	}
	
	private void Init ()
	{
		Futile.atlasManager.LoadImage("Images/" + _imageName);
		FAtlasElement strip = Futile.atlasManager.GetElementWithName("Images/" + _imageName);
		float width = strip.sourceRect.width;
		textureHeight = strip.sourceRect.height;
		// Example: a 200-pixel strip with 10 cells gives 20-pixel characters and a UV step of 0.1,
		// so cell 3 spans u 0.3 to 0.4 over the full height.
		this.eachCharacterWidth = width / _charNum;
		float uvOffset = 1f / _charNum;
		for (int i = 0; i < _charNum; i++) {
			float diffx = i * uvOffset;
			FAtlasElement character = strip.Clone();
			character.uvBottomLeft = new UnityEngine.Vector2(diffx, 0f);
			character.uvBottomRight = new UnityEngine.Vector2(diffx + uvOffset, 0f);
			character.uvTopLeft = new UnityEngine.Vector2(diffx, 1f);
			character.uvTopRight = new UnityEngine.Vector2(diffx + uvOffset, 1f);
			this.characterArray[i] = character;
		}
	}
	
	private void InitWithAtlas ()
	{
		FAtlasElement atlasEle = Futile.atlasManager.GetElementWithName(_imageName);
		this.eachCharacterWidth = atlasEle.sourceSize.x / _charNum;
		// Cells are sliced within the element's own UV rectangle rather than 0 to 1, since an
		// atlas element covers only part of the shared texture.
		float diff = (atlasEle.uvTopRight.x - atlasEle.uvTopLeft.x) / _charNum;
		for (int i = 0, len = _charNum; i < len; i++) {
			float left = atlasEle.uvTopLeft.x + diff * i;
			float right = left + diff;
			FAtlasElement character = atlasEle.Clone();
			character.uvBottomLeft = new UnityEngine.Vector2(left, atlasEle.uvBottomLeft.y);
			character.uvTopLeft = new UnityEngine.Vector2(left, atlasEle.uvTopLeft.y);
			character.uvBottomRight = new UnityEngine.Vector2(right, atlasEle.uvBottomRight.y);
			character.uvTopRight = new UnityEngine.Vector2(right, atlasEle.uvTopRight.y);
			this.characterArray[i] = character;
		}
	}
	
	private void updateText (string text)
	{
		this._text = text;
		for (int i = 0; i < text.Length; i++) {
			char character = text[i];
			// Convert.ToByte throws for characters above 255.
			byte num = Convert.ToByte(character);
			string elementName = _isInAtlas ? _imageName : "Images/" + _imageName;
			FSprite symbol = new FSprite(elementName);
			// Each character picks its cell as its code minus 48, so '0' takes cell 0 and '7'
			// takes cell 7. A character whose result falls outside the array throws.
			symbol.element = characterArray[num - 48];
			symbol.width = eachCharacterWidth;
			AddChild(symbol);
			this.seq.Add(symbol);
		}
		setAlign(_align);
	}
	
	public void setAlign (string align)
	{
		// A null argument keeps the current alignment. Values other than right, left and center
		// leave positions as they are.
		if (align != null) {
			this._align = align;
		}
		if (_align == "right") {
			int num = 0;
			// The first sprite goes furthest left. With 3 sprites of width w, all anchored at
			// their right edge, x is -2w, -w and 0, so the row ends at the container's origin.
			for (int i = this.seq.Count - 1; i != -1; i--) {
				FSprite symbol = seq[num];
				symbol.anchorX = 1f;
				symbol.x = 0 - symbol.width * i;
				num++;
			}
		} else if (_align == "left") {
			for (int i = 0; i < this.seq.Count; i++) {
				FSprite symbol = this.seq[i];
				symbol.anchorX = 0f;
				symbol.x = symbol.width * i;
			}
		} else if (_align == "center") {
			for (int i = 0; i < this.seq.Count; i++) {
				FSprite symbol = this.seq[i];
				symbol.anchorX = 0.5f;
				symbol.x = symbol.width * i;
				// Subtracting half the row span centers it: with 3 sprites of width 20, x is -20,
				// 0 and 20.
				symbol.x -= symbol.width / 2f * (seq.Count - 1);
			}
		}
	}
	
	public void _usePopupCamera()
	{
		// Reads seq[0], so the label needs at least one character. Only the first sprite gets the
		// callback.
		seq[0].HandleFRenderLayerAddedCallback = delegate {
			seq[0]._renderLayer.usePopupCamera();
		};
	}
	
	private void setText ()
	{
		if (_text.Length != seq.Count) {
			// The decrement and increment cancel, so i stays 0 and the first child is removed
			// until none remain.
			for (int i = 0; i < GetChildCount(); i--, i++) {
				this.RemoveChild(this.GetChildAt(i));
			}
			seq.Clear();
			updateText(_text);
		} else {
			// When the length matches, only the cell of each existing sprite is swapped, which
			// keeps the positions set by setAlign.
			for (int i = 0; i < seq.Count; i++) {
				FSprite symbol = seq[i];
				char character = _text[i];
				byte num = Convert.ToByte(character);
				symbol.element = characterArray[num - 48];
			}
			
		}
		
	}
}
