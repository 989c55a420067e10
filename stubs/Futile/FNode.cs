// Stand-in for Futile's node tree: FNode, FContainer, FStage, FFacetNode, FQuadNode, FSprite, FLabel and FButton.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FNode {
	float _x, _y, _scaleX = 1f, _scaleY = 1f, _rotation, _alpha = 1f;
	public bool isVisible = true;
	public object data;
	// Traversal index from the stage's last walk: later nodes are drawn above earlier ones.
	public int depth = -1;
	internal FContainer _container;
	internal bool _isOnStage;

	public float x { get { return _x; } set { _x = value; } }
	public float y { get { return _y; } set { _y = value; } }
	public float scaleX { get { return _scaleX; } set { _scaleX = value; } }
	public float scaleY { get { return _scaleY; } set { _scaleY = value; } }
	public float scale { get { return _scaleX; } set { _scaleX = value; _scaleY = value; } }
	// Degrees, clockwise.
	public float rotation { get { return _rotation; } set { _rotation = value; } }
	public float alpha { get { return _alpha; } set { _alpha = Math.Max(0f, Math.Min(1f, value)); } }

	public FContainer container { get { return _container; } }
	public bool isOnStage { get { return _isOnStage; } }

	virtual public void HandleAddedToStage() { _isOnStage = true; }
	virtual public void HandleRemovedFromStage() { _isOnStage = false; }

	virtual public void HandleAddedToContainer(FContainer container) {
		if (_container != null && _container != container) _container.RemoveChild(this);
		_container = container;
	}

	virtual public void HandleRemovedFromContainer() {
		_container = null;
		if (_isOnStage) HandleRemovedFromStage();
	}

	public void RemoveFromContainer() {
		if (_container != null) _container.RemoveChild(this);
	}

	public void MoveToTop() {
		if (_container != null) _container.AddChild(this);
	}

	// True when this node and every container above it are visible.
	public bool isVisibleOnStage {
		get {
			for (FNode n = this; n != null; n = n._container) {
				if (!n.isVisible) return false;
			}
			return _isOnStage;
		}
	}

	public Vector2 LocalToParent(Vector2 p) {
		double a = -_rotation * Math.PI / 180.0;
		float c = (float)Math.Cos(a), s = (float)Math.Sin(a);
		float px = p.x * _scaleX, py = p.y * _scaleY;
		return new Vector2(_x + c * px - s * py, _y + s * px + c * py);
	}

	public Vector2 ParentToLocal(Vector2 p) {
		double a = -_rotation * Math.PI / 180.0;
		float c = (float)Math.Cos(a), s = (float)Math.Sin(a);
		float dx = p.x - _x, dy = p.y - _y;
		return new Vector2((c * dx + s * dy) / _scaleX, (-s * dx + c * dy) / _scaleY);
	}

	// Global means the coordinates above the topmost container (the stage's parent space).
	public Vector2 LocalToGlobal(Vector2 p) {
		for (FNode n = this; n != null; n = n._container) p = n.LocalToParent(p);
		return p;
	}

	public Vector2 GlobalToLocal(Vector2 p) {
		List<FNode> chain = new List<FNode>();
		for (FNode n = this; n != null; n = n._container) chain.Add(n);
		for (int i = chain.Count - 1; i >= 0; i--) p = chain[i].ParentToLocal(p);
		return p;
	}
}

public class FContainer : FNode {
	protected List<FNode> _childNodes = new List<FNode>();

	public void AddChild(FNode node) {
		int index = _childNodes.IndexOf(node);
		if (index >= 0) {
			_childNodes.RemoveAt(index);
			_childNodes.Add(node);
			return;
		}
		node.HandleAddedToContainer(this);
		_childNodes.Add(node);
		if (_isOnStage && !node._isOnStage) node.HandleAddedToStage();
	}

	public void RemoveChild(FNode node) {
		if (!_childNodes.Remove(node)) return;
		node.HandleRemovedFromContainer();
	}

	public FNode GetChildAt(int index) { return _childNodes[index]; }
	public int GetChildCount() { return _childNodes.Count; }

	override public void HandleAddedToStage() {
		base.HandleAddedToStage();
		foreach (FNode node in _childNodes.ToArray()) {
			if (node._container == this && !node._isOnStage) node.HandleAddedToStage();
		}
	}

	override public void HandleRemovedFromStage() {
		base.HandleRemovedFromStage();
		foreach (FNode node in _childNodes.ToArray()) {
			if (node._isOnStage) node.HandleRemovedFromStage();
		}
	}
}

// The root container; it is always on stage and walks its tree to give sprites depths and render layers.
public class FStage : FContainer {
	public FRenderer renderer = new FRenderer();

	public FStage() { _isOnStage = true; }

	override public void HandleRemovedFromStage() { }

	// The game calls this after moving quads; every frame is redrawn anyway.
	public void HandleQuadsChanged() { }

	public void UpdateDepths() {
		int next = 0;
		Walk(this, ref next, null);
	}

	public void Redraw() {
		int next = 0;
		List<FFacetNode> added = new List<FFacetNode>();
		Walk(this, ref next, added);
		foreach (FFacetNode facet in added) {
			Action callback = facet.HandleFRenderLayerAddedCallback;
			if (callback != null) callback();
		}
	}

	void Walk(FNode node, ref int next, List<FFacetNode> added) {
		node.depth = next++;
		FFacetNode facet = node as FFacetNode;
		if (facet != null && added != null) {
			facet._renderLayer = renderer.GetLayer(facet.shader, facet.usePopupCamera);
			if (facet.usePopupCamera) facet._renderLayer.usePopupCamera();
			if (!facet._layerCallbackDone) {
				facet._layerCallbackDone = true;
				added.Add(facet);
			}
		}
		FContainer c = node as FContainer;
		if (c != null) {
			for (int i = 0; i < c.GetChildCount(); i++) Walk(c.GetChildAt(i), ref next, added);
		}
	}
}

// A node drawn with a shader on a render layer.
public class FFacetNode : FNode {
	public FShader shader = FShader.Normal;
	public FRenderLayer _renderLayer;
	// The game's additions: draw on the popup camera, and a call once the node first has a render layer.
	public bool usePopupCamera;
	public Action HandleFRenderLayerAddedCallback;
	internal bool _layerCallbackDone;
	float _shaderValue;

	public float shaderValue { get { return _shaderValue; } set { _shaderValue = value; } }
}

// A node showing one atlas element as a quad, anchored at (anchorX, anchorY) of its size.
public class FQuadNode : FFacetNode {
	FAtlasElement _element;
	float _anchorX = 0.5f, _anchorY = 0.5f;
	Rect _textureRect;

	public FAtlasElement element {
		get { return _element; }
		set { _element = value; UpdateRect(); }
	}

	public void SetElementByName(string elementName) {
		element = Futile.atlasManager.GetElementWithName(elementName);
	}

	public float anchorX { set { _anchorX = value; UpdateRect(); } }
	public float anchorY { set { _anchorY = value; UpdateRect(); } }

	// The element's rectangle in the node's own (unscaled) coordinates.
	public Rect textureRect { get { return _textureRect; } }

	public float width {
		get { return scaleX * _textureRect.width; }
		set { scaleX = value / _textureRect.width; }
	}

	public float height {
		get { return scaleY * _textureRect.height; }
		set { scaleY = value / _textureRect.height; }
	}

	void UpdateRect() {
		float w = _element == null ? 0 : _element.sourceSize.x;
		float h = _element == null ? 0 : _element.sourceSize.y;
		_textureRect = new Rect(-_anchorX * w, -_anchorY * h, w, h);
	}
}

public class FSprite : FQuadNode {
	public FSprite(string elementName) {
		SetElementByName(elementName);
	}
}

// A text line in a bitmap font; kept as text only.
public class FLabel : FFacetNode {
	public string text;
}

// A sprite that takes touches: it captures a press inside its sprite's textureRect while on stage,
// visible and enabled, and on release fires SignalRelease (inside) or SignalReleaseOutside.
public class FButton : FContainer, FSingleTouchableInterface {
	public FSprite sprite;
	public bool isEnable = true;
	public event Action<FButton> SignalPress;
	public event Action<FButton> SignalRelease;
	public event Action<FButton> SignalReleaseOutside;
	protected string _upElementName, _downElementName, _clickSoundName;

	public FButton(string upElementName, string downElementName = null, string overElementName = null, string clickSoundName = null) {
		_upElementName = upElementName;
		_downElementName = downElementName;
		_clickSoundName = clickSoundName;
		sprite = new FSprite(upElementName);
		AddChild(sprite);
	}

	override public void HandleAddedToStage() {
		base.HandleAddedToStage();
		Futile.touchManager.AddSingleTouchTarget(this);
	}

	override public void HandleRemovedFromStage() {
		Futile.touchManager.RemoveSingleTouchTarget(this);
		base.HandleRemovedFromStage();
	}

	bool Contains(FTouch touch) {
		return sprite.textureRect.Contains(sprite.GlobalToLocal(touch.position));
	}

	public bool HandleSingleTouchBegan(FTouch touch) {
		if (!isEnable || !isVisibleOnStage || !Contains(touch)) return false;
		if (!Futile.buttonsTouchable && !"yes".Equals(data) && !"no".Equals(data)) return false;
		if (_downElementName != null) sprite.SetElementByName(_downElementName);
		if (_clickSoundName != null) FSoundManager.PlaySound(_clickSoundName);
		if (SignalPress != null) SignalPress(this);
		return true;
	}

	public void HandleSingleTouchMoved(FTouch touch) { }

	public void HandleSingleTouchEnded(FTouch touch) {
		if (_downElementName != null) sprite.SetElementByName(_upElementName);
		if (Contains(touch)) {
			if (SignalRelease != null) SignalRelease(this);
		} else {
			if (SignalReleaseOutside != null) SignalReleaseOutside(this);
		}
	}

	public void HandleSingleTouchCanceled(FTouch touch) {
		if (_downElementName != null) sprite.SetElementByName(_upElementName);
		if (SignalReleaseOutside != null) SignalReleaseOutside(this);
	}
}
