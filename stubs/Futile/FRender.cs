// Stand-in for Futile's shaders and render layers: FShader, FRenderer and FRenderLayer, with the game's popup-camera additions.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FShader {
	public static int nextShaderIndex = 0;
	public static FShader Normal = new FShader("Normal", Shader.Find("Unlit Transparent Vertex Colored"), nextShaderIndex++);
	public static FShader Additive = new FShader("Additive", Shader.Find("Unlit Transparent Vertex Colored Additive"), nextShaderIndex++);
	public static FShader halfBlack = new FShader("halfBlack", Shader.Find("My/HalfBlack"), nextShaderIndex++);
	public static FShader lightSweep = new FShader("lightSweep", Shader.Find("My/LightSweep"), nextShaderIndex++);
	public static FShader bloom2 = new FShader("bloom2", Shader.Find("My/Bloom2"), nextShaderIndex++);
	public static FShader bloom3 = new FShader("bloom3", Shader.Find("My/Bloom3"), nextShaderIndex++);
	public static FShader Z_T4 = new FShader("Z_T4", Shader.Find("My/Z_T4"), nextShaderIndex++);
	public static Material Z_T4Mat = new Material(Z_T4.shader);

	public string name;
	public Shader shader;
	public int index;

	public FShader(string name, Shader shader, int index) {
		this.name = name;
		this.shader = shader;
		this.index = index;
	}
}

// The stage's render layers: one per shader (and per popup-camera use), made as sprites first need them.
public class FRenderer {
	public List<FRenderLayer> _allLayers = new List<FRenderLayer>();

	public FRenderLayer GetLayer(FShader shader, bool popup) {
		foreach (FRenderLayer layer in _allLayers) {
			if (layer.shader == shader && layer.forPopup == popup) return layer;
		}
		FRenderLayer made = new FRenderLayer(shader, popup, 3000 + _allLayers.Count);
		_allLayers.Add(made);
		return made;
	}

	public void Clear() {
		foreach (FRenderLayer layer in _allLayers) UnityEngine.Object.Destroy(layer._gameObject);
		_allLayers.Clear();
	}
}

public class FRenderLayer {
	public FShader shader;
	public bool forPopup;
	public GameObject _gameObject;

	public FRenderLayer(FShader shader, bool forPopup, int renderQueue) {
		this.shader = shader;
		this.forPopup = forPopup;
		_gameObject = new GameObject("FRenderLayer (" + shader.name + ")");
		// The MeshFilter never gets a mesh here, so the layer draws nothing, unlike Futile's
		// FRenderLayer, which builds a mesh from the quads of its sprites.
		_gameObject.AddComponent<MeshFilter>();
		MeshRenderer meshRenderer = _gameObject.AddComponent<MeshRenderer>();
		Material material = new Material(shader.shader);
		material.renderQueue = renderQueue;
		meshRenderer.material = material;
	}

	// The game's addition: draw this layer with the popup camera, which sees only the "Water" layer.
	public void usePopupCamera() {
		_gameObject.layer = LayerMask.NameToLayer("Water");
	}

	public void disablePopupCamera() {
		_gameObject.layer = 0;
	}
}
