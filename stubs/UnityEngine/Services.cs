// Stand-in for UnityEngine's services: Time, Input, Screen, Application, PlayerPrefs, Resources, WWW, AndroidJavaClass, Debug, LayerMask.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {

public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }
public enum SystemLanguage { Chinese = 6, English = 10, ChineseSimplified = 40 }
public enum KeyCode { Escape = 27 }

public static class Time {
	public static float time { get; private set; }
	public static float deltaTime { get; private set; }
	public static int frameCount { get; private set; }
	internal static void Advance(float dt) { frameCount++; time += dt; deltaTime = dt; }
	internal static void Reset() { time = 0; deltaTime = 0; frameCount = 0; }
}

// Mouse and key state set by the host; the edges are worked out at the start of each frame.
public static class Input {
	public static Vector3 mousePosition { get; set; }
	static bool _held, _frameHeld, _prevHeld;
	static HashSet<KeyCode> _pressed = new HashSet<KeyCode>(), _down = new HashSet<KeyCode>();
	public static void SetMouseButton(bool held) { _held = held; }
	public static void PressKey(KeyCode key) { _pressed.Add(key); }
	/// <summary>
	/// Only button 0 is tracked; the right and middle buttons always read as not held here, while
	/// Unity reports buttons 0 to 2.
	/// </summary>
	public static bool GetMouseButtonDown(int button) { return button == 0 && _frameHeld && !_prevHeld; }
	public static bool GetMouseButton(int button) { return button == 0 && _frameHeld; }
	public static bool GetMouseButtonUp(int button) { return button == 0 && !_frameHeld && _prevHeld; }
	public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
	internal static void BeginFrame() {
		_prevHeld = _frameHeld; _frameHeld = _held;
		_down = _pressed; _pressed = new HashSet<KeyCode>();
	}
	internal static void Reset() {
		mousePosition = Vector3.zero;
		_held = _frameHeld = _prevHeld = false;
		_pressed.Clear(); _down.Clear();
	}
}

public static class Screen {
	/// <summary>
	/// Width and height start at 640 by 960 and change only through SetResolution, which ignores
	/// its fullscreen flag, whereas Unity reports the real screen size.
	/// </summary>
	public static int width { get; private set; } = 640;
	public static int height { get; private set; } = 960;
	public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
}

public static class Application {
	/// <summary>
	/// Both properties are fixed here, Android and English, whereas Unity reports the running
	/// platform and the device language.
	/// </summary>
	public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
	public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
	public static string persistentDataPath { get; set; } =
		Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "puzzle-game");
	public static string lastURL;
	public static bool quitRequested;
	public static void OpenURL(string url) { lastURL = url; Debug.Log("OpenURL: " + url); }
	public static void Quit() { quitRequested = true; Debug.Log("Application.Quit"); }
	// Writes an empty file of that name (relative to persistentDataPath, as on a phone).
	public static void CaptureScreenshot(string filename) {
		string path = Path.Combine(persistentDataPath, filename.TrimStart('/', '\\'));
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllBytes(path, new byte[0]);
	}
}

// Kept in persistentDataPath/PlayerPrefs.txt, one "type<TAB>key<TAB>value" line a key, written on each change.
public static class PlayerPrefs {
	static Dictionary<string, object> _values = new Dictionary<string, object>();
	static string _loadedFrom;

	static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
	static Dictionary<string, object> Values {
		get { if (_loadedFrom != FilePath) Load(); return _values; }
	}
	static string Esc(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
	static string Unesc(string s) {
		StringBuilder b = new StringBuilder();
		for (int i = 0; i < s.Length; i++) {
			if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
			char c = s[++i];
			b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
		}
		return b.ToString();
	}
	static void Load() {
		_loadedFrom = FilePath;
		_values = new Dictionary<string, object>();
		if (!File.Exists(_loadedFrom)) return;
		foreach (string line in File.ReadAllLines(_loadedFrom)) {
			string[] p = line.Split('\t');
			if (p.Length != 3) continue;
			string k = Unesc(p[1]), v = Unesc(p[2]);
			_values[k] = p[0] == "i" ? int.Parse(v) : p[0] == "f" ? float.Parse(v) : (object)v;
		}
	}
	internal static void Reload() { _loadedFrom = null; }
	static void Set(string key, object value) { Values[key] = value; Save(); }

	public static void Save() {
		StringBuilder b = new StringBuilder();
		foreach (KeyValuePair<string, object> kv in Values) {
			string t = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
			string v = kv.Value is float f ? f.ToString("R") : kv.Value.ToString();
			b.Append(t).Append('\t').Append(Esc(kv.Key)).Append('\t').Append(Esc(v)).Append('\n');
		}
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(FilePath, b.ToString());
	}
	public static void SetString(string key, string value) { Set(key, value ?? ""); }
	public static void SetInt(string key, int value) { Set(key, value); }
	public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
	public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
	public static bool HasKey(string key) { return Values.ContainsKey(key); }
	public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
	public static void DeleteAll() { Values.Clear(); Save(); }
}

public class TextAsset : Object {
	public string text { get; internal set; }
}

public static class Resources {
	// The folder Load reads from: by default the "Resources" folder beside App.csproj.
	public static string root = FindRoot();
	static Dictionary<string, Object> _builtin = new Dictionary<string, Object>();

	static string FindRoot() {
		foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() }) {
			for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent) {
				if (File.Exists(Path.Combine(d.FullName, "App.csproj")) && Directory.Exists(Path.Combine(d.FullName, "Resources")))
					return Path.Combine(d.FullName, "Resources");
			}
		}
		return Path.Combine(Directory.GetCurrentDirectory(), "Resources");
	}

	// A text file as given, or with .txt, or with any extension; null if there is none.
	public static Object Load(string path) {
		// Every file found comes back as a TextAsset of its bytes decoded as UTF-8, even an image
		// or sound file, while Unity gives the asset's own type and takes the path without its
		// extension.
		string file = Path.Combine(root, path);
		if (!File.Exists(file)) file = file + ".txt";
		if (!File.Exists(file)) {
			string dir = Path.GetDirectoryName(Path.Combine(root, path));
			string[] found = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*") : new string[0];
			if (found.Length == 0) return null;
			file = found[0];
		}
		byte[] bytes = File.ReadAllBytes(file);
		return new TextAsset { name = Path.GetFileNameWithoutExtension(file), text = Encoding.UTF8.GetString(bytes) };
	}
	/// <summary>
	/// This does nothing here, while Unity frees unreferenced assets and returns an AsyncOperation.
	/// </summary>
	public static void UnloadUnusedAssets() { }
	// The same built-in object each time for a name (the built-in font has one shared material).
	public static Object GetBuiltinResource(Type type, string path) {
		if (_builtin.TryGetValue(path, out Object o)) return o;
		if (type == typeof(Font)) o = new Font(Path.GetFileNameWithoutExtension(path));
		else o = (Object)Activator.CreateInstance(type, true);
		o.name = Path.GetFileNameWithoutExtension(path);
		_builtin[path] = o;
		return o;
	}
	internal static void Reset() { _builtin.Clear(); }
}

// Fetches http(s) URLs on a background task with one shared HttpClient; file:// URLs are read at once.
public class WWW {
	static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
	readonly Task _task;
	byte[] _bytes;
	string _error;
	public string url { get; private set; }

	public WWW(string url) {
		this.url = url;
		if (url.StartsWith("file://")) {
			try { _bytes = File.ReadAllBytes(url.Substring(7)); }
			catch (Exception e) { _error = e.Message; }
			_task = Task.CompletedTask;
		} else {
			_task = Task.Run(Fetch);
		}
	}
	async Task Fetch() {
		try {
			using (HttpResponseMessage r = await _client.GetAsync(url)) {
				byte[] b = await r.Content.ReadAsByteArrayAsync();
				if (!r.IsSuccessStatusCode) _error = (int)r.StatusCode + " " + r.ReasonPhrase;
				else _bytes = b;
			}
		} catch (Exception e) {
			_error = e.GetBaseException().Message;
		}
	}
	public bool isDone { get { return _task.IsCompleted; } }
	internal void WaitDone() { _task.Wait(); }
	public string error { get { return isDone ? _error : null; } }
	public byte[] bytes { get { return isDone && _bytes != null ? _bytes : new byte[0]; } }
	public string text { get { return Encoding.UTF8.GetString(bytes); } }
	// A placeholder texture.
	public Texture2D texture { get { return isDone && _bytes != null ? new Texture2D() : null; } }
}

public class AndroidJavaException : Exception {
	public AndroidJavaException(string message) : base(message) { }
}

// Calls the public static methods of the C# class whose full name is the Java class name.
public class AndroidJavaClass : IDisposable {
	readonly Type _type;
	public AndroidJavaClass(string className) {
		_type = Engine.FindType(className);
		if (_type == null) throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
	}
	public void CallStatic(string methodName, params object[] args) { Call(methodName, args); }
	public T CallStatic<T>(string methodName, params object[] args) {
		object r = Call(methodName, args);
		return r == null ? default(T) : (T)r;
	}
	object Call(string methodName, object[] args) {
		args = args ?? new object[0];
		foreach (MethodInfo m in _type.GetMethods(BindingFlags.Public | BindingFlags.Static)) {
			ParameterInfo[] ps = m.GetParameters();
			if (m.Name != methodName || ps.Length != args.Length) continue;
			bool fits = true;
			for (int i = 0; i < ps.Length; i++) if (args[i] != null && !ps[i].ParameterType.IsInstanceOfType(args[i])) fits = false;
			if (!fits) continue;
			try { return m.Invoke(null, args); }
			catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		}
		throw new AndroidJavaException("java.lang.NoSuchMethodError: no static method \"" + methodName + "\" in class " + _type.FullName);
	}
	public void Dispose() { }
}

// Each message is one line on Console.Error.
public static class Debug {
	static string Text(object m) { return m == null ? "Null" : m.ToString().Replace("\r", "").Replace("\n", " "); }
	public static void Log(object message) { Console.Error.WriteLine(Text(message)); }
	public static void LogError(object message) { Console.Error.WriteLine("Error: " + Text(message)); }
	public static void LogException(Exception e) {
		string at = e.StackTrace == null ? "" : " " + e.StackTrace.Split('\n')[0].Trim();
		Console.Error.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message.Replace("\n", " ") + at);
	}
}

public struct LayerMask {
	static readonly string[] _names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
	/// <summary>
	/// Only the built-in layer names are known, so a layer a project adds gives -1 here, as any
	/// unknown name does in Unity.
	/// </summary>
	public static int NameToLayer(string name) { return Array.IndexOf(_names, name); }
}

}
