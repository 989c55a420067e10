// Stand-in for UnityEngine's rendering types: they hold their values and draw nothing (Shader, Material, Texture, Mesh, renderers, Camera, TextMesh, Font, ParticleSystem, AudioClip).
using System;
using System.Collections.Generic;

namespace UnityEngine {

public enum CameraClearFlags { Skybox = 1, Depth = 3 }
public enum TextAnchor { UpperLeft, MiddleLeft = 3, MiddleCenter, MiddleRight }
public enum TextAlignment { Left, Center, Right }

public class Shader : Object {
	static Dictionary<string, Shader> _found = new Dictionary<string, Shader>();
	// One shader for each name asked for.
	public static Shader Find(string name) {
		// Unity's Shader.Find returns null for a name it does not know; this stub makes a shader
		// for any name.
		if (!_found.TryGetValue(name, out Shader s)) _found[name] = s = new Shader { name = name };
		return s;
	}
}

public class Material : Object {
	public Shader shader;
	public int renderQueue = 2000;
	public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
	public Color color;
	public Texture mainTexture;
	Dictionary<string, float> _floats = new Dictionary<string, float>();
	public void SetFloat(string n, float v) { _floats[n] = v; }
}

public class Texture : Object { }

public class Texture2D : Texture { }

public class Mesh : Object {
	public Vector3[] vertices = new Vector3[0];
	public Vector2[] uv = new Vector2[0];
	public int[] triangles = new int[0];
	public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; }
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
	public Mesh mesh { get { return _mesh ?? (_mesh = new Mesh()); } }
}

// material is the assigned one itself (shared by everything given the same material).
public class Renderer : Component {
	Material _material;
	public bool castShadows = true, receiveShadows = true;
	/// <summary>
	/// Unity's Renderer.material gives this renderer its own copy of the material on first read;
	/// here reads and writes share the one object.
	/// </summary>
	public Material material { get { return _material ?? (_material = new Material(Shader.Find("Diffuse"))); } set { _material = value; } }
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
	public float near { set { nearClipPlane = value; } }
	public float far { set { farClipPlane = value; } }
	public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
	public float depth;
}

public class Font : Object {
	public Material material;
	public Font(string name) { this.name = name; material = new Material(Shader.Find("GUI/Text Shader")); }
}

// Adding one also adds a MeshRenderer when the object has none, as Unity does.
public class TextMesh : Component {
	public string text = "";
	public Font font;
	public int fontSize;
	public TextAlignment alignment;
	public TextAnchor anchor;
	public bool richText = true;
	internal override void OnAdded() { if (GetComponent<MeshRenderer>() == null) gameObject.AddComponent<MeshRenderer>(); }
}

public class ParticleSystem : Component {
	/// <summary>
	/// The body is empty here; in Unity, Play starts the system emitting.
	/// </summary>
	public void Play() { }
}

public class AudioClip : Object { }

}
