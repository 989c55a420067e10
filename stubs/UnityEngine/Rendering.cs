// Stand-in for UnityEngine's rendering types: they hold their values and draw nothing (Shader, Material, Texture, Mesh, renderers, Camera, TextMesh, Font, ParticleSystem, AudioClip).
using System;
using System.Collections.Generic;

namespace UnityEngine {

public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
public enum TextAlignment { Left, Center, Right }
public enum FilterMode { Point, Bilinear, Trilinear }
public enum TextureWrapMode { Repeat, Clamp }
public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

public class Shader : Object {
	static Dictionary<string, Shader> _found = new Dictionary<string, Shader>();
	// One shader for each name asked for.
	public static Shader Find(string name) {
		if (!_found.TryGetValue(name, out Shader s)) _found[name] = s = new Shader { name = name };
		return s;
	}
}

public class Material : Object {
	Dictionary<string, float> _floats = new Dictionary<string, float>();
	Dictionary<string, Color> _colors = new Dictionary<string, Color>();
	Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
	public Shader shader;
	public int renderQueue = 2000;
	public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
	public Material(Material source) {
		shader = source.shader; renderQueue = source.renderQueue; name = source.name;
		_floats = new Dictionary<string, float>(source._floats);
		_colors = new Dictionary<string, Color>(source._colors);
		_textures = new Dictionary<string, Texture>(source._textures);
	}
	public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
	public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
	public void SetFloat(string n, float v) { _floats[n] = v; }
	public float GetFloat(string n) { return _floats.TryGetValue(n, out float v) ? v : 0; }
	public void SetColor(string n, Color v) { _colors[n] = v; }
	public Color GetColor(string n) { return _colors.TryGetValue(n, out Color v) ? v : Color.white; }
	public void SetTexture(string n, Texture v) { _textures[n] = v; }
	public Texture GetTexture(string n) { return _textures.TryGetValue(n, out Texture v) ? v : null; }
	public bool HasProperty(string n) { return _floats.ContainsKey(n) || _colors.ContainsKey(n) || _textures.ContainsKey(n); }
}

public class Texture : Object {
	public int width, height;
	public FilterMode filterMode = FilterMode.Bilinear;
	public TextureWrapMode wrapMode;
	public int anisoLevel = 1;
}

public class Texture2D : Texture {
	Color[] _pixels;
	public Texture2D(int width, int height) { Resize(width, height); }
	public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
	void Resize(int w, int h) { width = w; height = h; _pixels = new Color[Math.Max(0, w * h)]; }
	public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) _pixels[y * width + x] = c; }
	public Color GetPixel(int x, int y) { return x >= 0 && y >= 0 && x < width && y < height ? _pixels[y * width + x] : Color.clear; }
	public void SetPixels(Color[] colors) { Array.Copy(colors, _pixels, Math.Min(colors.Length, _pixels.Length)); }
	public Color[] GetPixels() { return (Color[])_pixels.Clone(); }
	public void Apply() { }
	// Takes the size from a PNG header; the pixels stay blank.
	public bool LoadImage(byte[] data) {
		if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
		Resize(data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19], data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23]);
		return true;
	}
}

public class Mesh : Object {
	public Vector3[] vertices = new Vector3[0];
	public Vector3[] normals = new Vector3[0];
	public Vector2[] uv = new Vector2[0];
	public Vector2[] uv2 = new Vector2[0];
	public Color[] colors = new Color[0];
	public Color32[] colors32 = new Color32[0];
	public int[] triangles = new int[0];
	public int vertexCount { get { return vertices.Length; } }
	public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; uv2 = new Vector2[0]; colors = new Color[0]; colors32 = new Color32[0]; triangles = new int[0]; }
	public void MarkDynamic() { }
	public void RecalculateNormals() { }
	public void RecalculateBounds() { }
	public Bounds bounds {
		get {
			if (vertices.Length == 0) return new Bounds();
			Vector3 lo = vertices[0], hi = vertices[0];
			foreach (Vector3 v in vertices) {
				lo = new Vector3(Math.Min(lo.x, v.x), Math.Min(lo.y, v.y), Math.Min(lo.z, v.z));
				hi = new Vector3(Math.Max(hi.x, v.x), Math.Max(hi.y, v.y), Math.Max(hi.z, v.z));
			}
			return new Bounds((lo + hi) * 0.5f, hi - lo);
		}
	}
}

public class MeshFilter : Component {
	Mesh _mesh;
	public Mesh mesh { get { return _mesh ?? (_mesh = new Mesh()); } set { _mesh = value; } }
	public Mesh sharedMesh { get { return mesh; } set { _mesh = value; } }
}

// material is the assigned one itself (shared by everything given the same material).
public class Renderer : Component {
	Material _material;
	public bool enabled = true;
	public bool castShadows = true, receiveShadows = true;
	public int sortingOrder;
	public Material material { get { return _material ?? (_material = new Material(Shader.Find("Diffuse"))); } set { _material = value; } }
	public Material sharedMaterial { get { return material; } set { _material = value; } }
	public Material[] materials { get { return new[] { material }; } set { _material = value.Length > 0 ? value[0] : null; } }
	// For a TextMesh: size.x is the character count of its longest line, size.y its line count.
	public Bounds bounds {
		get {
			TextMesh tm = GetComponent<TextMesh>();
			if (tm != null) {
				string[] lines = (tm.text ?? "").Split('\n');
				int longest = 0;
				foreach (string l in lines) longest = Math.Max(longest, l.Length);
				return new Bounds(transform.position, new Vector3(longest, lines.Length, 0));
			}
			MeshFilter f = GetComponent<MeshFilter>();
			if (f == null) return new Bounds(transform.position, Vector3.zero);
			Bounds b = f.mesh.bounds;
			return new Bounds(transform.TransformPoint(b.center), Vector3.Scale(b.size, transform.lossyScale));
		}
	}
}

public class MeshRenderer : Renderer { }

public class Camera : Behaviour {
	public int cullingMask = -1;
	public float nearClipPlane = 0.3f, farClipPlane = 1000f;
	public float near { get { return nearClipPlane; } set { nearClipPlane = value; } }
	public float far { get { return farClipPlane; } set { farClipPlane = value; } }
	public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
	public float depth;
	public bool orthographic;
	public float orthographicSize = 5f;
	public float fieldOfView = 60f;
	public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0);
	public Rect rect = new Rect(0, 0, 1, 1);
	public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }
	public float pixelWidth { get { return Screen.width * rect.width; } }
	public float pixelHeight { get { return Screen.height * rect.height; } }
}

public class Font : Object {
	public Material material;
	public Font() : this("Font") { }
	public Font(string name) { this.name = name; material = new Material(Shader.Find("GUI/Text Shader")); }
}

// Adding one also adds a MeshRenderer when the object has none, as Unity does.
public class TextMesh : Component {
	public string text = "";
	public Font font;
	public int fontSize;
	public FontStyle fontStyle;
	public TextAlignment alignment;
	public TextAnchor anchor;
	public bool richText = true;
	public Color color = Color.white;
	public float characterSize = 1f, lineSpacing = 1f, offsetZ;
	internal override void OnAdded() { if (GetComponent<MeshRenderer>() == null) gameObject.AddComponent<MeshRenderer>(); }
}
public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

public class ParticleSystem : Component {
	bool _playing;
	public bool playOnAwake = true, loop = true;
	public bool isPlaying { get { return _playing; } }
	public bool isStopped { get { return !_playing; } }
	public void Play() { _playing = true; }
	public void Stop() { _playing = false; }
	public void Pause() { _playing = false; }
	public void Clear() { }
	public void Emit(int count) { }
}

public class AudioClip : Object {
	public float length;
}

}
