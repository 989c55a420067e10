/*
 * Wraps a Unity TextMesh that uses the built-in Arial font, adding width-based line wrapping and
 * rich-text colouring. Awake creates the TextMesh only if none exists. When one already exists,
 * _textMesh stays null until a setter looks it up, and _font stays null. Start applies the
 * inspector fields once the component is set up.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class HSysLabel : MonoBehaviour {
	
	public int fontSize = 100;
	public TextAlignment alignment;
	public TextAnchor anchor = TextAnchor.MiddleCenter;
	public string text;
	public float maxLength = 100f;
	public int renderQueue = 4000;
	public Color color = Color.white;
	
	private TextMesh _textMesh;
	private Font _font;
	
	void Awake() {
		if(!gameObject.GetComponent<TextMesh>()) {
			_font = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
			_font.material.shader = Shader.Find("GUI/Text Shader");
			_textMesh = gameObject.AddComponent<TextMesh>();
			_textMesh.font = _font;
			_textMesh.richText = true;
			MeshRenderer meshRenderer = gameObject.GetComponent<MeshRenderer>();
			meshRenderer.castShadows = false;
			meshRenderer.receiveShadows = false;
			meshRenderer.material = _font.material;
		}
	}
	
	void Start () {
		
		// The queue goes on the renderer's material, which Awake set to the font material.
		gameObject.renderer.material.renderQueue = renderQueue;
		
		if(_textMesh != null) {
			_textMesh.fontSize = fontSize;	
			_textMesh.alignment = alignment;
			_textMesh.anchor = anchor;
		}
		
		if(_font != null) {
			_font.material.color = color;
		}
	}
	
	public void setShader(Shader shader) {
		_font.material.shader = shader;
	}
	
	public void setText(string text) {
		
		if (_textMesh == null) {
			_textMesh = gameObject.GetComponent<TextMesh>();
		}
		
		// Text already shown is cleared first.
		if(_textMesh.text.Length != 0) {
			_textMesh.text = string.Empty;
		}
		
		for(int i = 0, length = text.Length; i < length; i++) {
			_textMesh.text += text[i];
			// Bounds are measured after each appended character. Once the width passes maxLength,
			// a break is inserted before that character so it starts the next line.
			if(_textMesh.renderer.bounds.size.x > maxLength) {
				_textMesh.text = _textMesh.text.Insert(_textMesh.text.Length - 1 , "\n");	
			}
		}		
		
		this.text = _textMesh.text;
	}
	
	public void simpleSetText(string text) {
		if (_textMesh == null) {
			_textMesh = gameObject.GetComponent<TextMesh>();
		}
		_textMesh.text = text;
	}
	
	public void setColor(string color) {
		
		if (_textMesh == null) {
			_textMesh = gameObject.GetComponent<TextMesh>();
		}
		
		if (_textMesh.text.Contains("color")) {
			// The pattern matches each tag up to its nearest closing bracket, so every tag, not
			// only colour tags, is stripped before the new colour is wrapped around the text.
			Regex regex = new Regex(string.Format(@"\{0}.*?\{1}", '<', '>'));
			_textMesh.text = regex.Replace(_textMesh.text, string.Empty);
			this.text = _textMesh.text;
		}

		_textMesh.text = "<color=" + color + ">" + _textMesh.text + "</color>";
		
	}
	
}
