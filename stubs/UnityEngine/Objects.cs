// Stand-in for UnityEngine's object model and player loop: Object, GameObject, Component, Transform, Behaviour, MonoBehaviour, coroutines, and the host's Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine {

public enum SendMessageOptions { RequireReceiver = 0 }

public class Object {
	string _name;
	internal bool _destroyed;
	public virtual string name { get { return _name; } set { _name = value; } }
	/// <summary>
	/// Runtime hash codes can repeat between live objects, so two objects may share an ID here,
	/// unlike Unity's unique instance IDs.
	/// </summary>
	public int GetInstanceID() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

	// A destroyed object compares equal to null and is false, as in Unity.
	public static bool operator ==(Object x, Object y) {
		bool xn = ReferenceEquals(x, null) || x._destroyed, yn = ReferenceEquals(y, null) || y._destroyed;
		if (xn || yn) return xn && yn;
		return ReferenceEquals(x, y);
	}
	public static bool operator !=(Object x, Object y) { return !(x == y); }
	public static implicit operator bool(Object o) { return o != null; }
	public override bool Equals(object o) { return o is Object u ? this == u : (o == null && _destroyed); }
	public override int GetHashCode() { return GetInstanceID(); }
	public override string ToString() { return name + " (" + GetType().FullName + ")"; }

	public static void Destroy(Object obj) { Destroy(obj, 0f); }
	// Done at the end of the frame in which t seconds have passed.
	public static void Destroy(Object obj, float t) {
		if (obj == null) return;
		Engine._destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
	}
	public static void DestroyImmediate(Object obj) {
		if (obj == null) return;
		if (obj is GameObject go) go.DestroyNow();
		else if (obj is Component c) c.DestroyNow(true);
		else obj._destroyed = true;
	}

	public static Object Instantiate(Object original) {
		if (original is GameObject g) return g.Clone();
		if (original is Component c) return c.gameObject.Clone().GetComponent(c.GetType());
		Object copy = (Object)original.MemberwiseClone();
		copy.name = original.name + "(Clone)";
		return copy;
	}
	public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

	// The components of that type on active objects, in creation order.
	public static Object[] FindObjectsOfType(Type type) {
		List<Object> found = new List<Object>();
		foreach (GameObject go in Engine._objects) {
			if (!go.activeInHierarchy) continue;
			foreach (Component c in go._components) if (type.IsInstanceOfType(c) && !c._destroyed) found.Add(c);
		}
		return found.ToArray();
	}
	public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }
}

public class GameObject : Object {
	internal readonly List<Component> _components = new List<Component>();
	internal bool _active = true;
	public int layer;

	public GameObject() : this("New Game Object") { }
	public GameObject(string name) {
		this.name = name;
		_components.Add(new Transform { _gameObject = this });
		Engine._objects.Add(this);
	}

	public Transform transform { get { return (Transform)_components[0]; } }
	public bool activeSelf { get { return _active; } }
	public bool activeInHierarchy { get { return _active && !_destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
	public Camera camera { get { return GetComponent<Camera>(); } }
	public Renderer renderer { get { return GetComponent<Renderer>(); } }

	public static GameObject Find(string name) {
		foreach (GameObject go in Engine._objects) if (go.name == name && go.activeInHierarchy) return go;
		return null;
	}

	public void SetActive(bool value) {
		if (_active == value) return;
		bool was = activeInHierarchy;
		_active = value;
		if (was != activeInHierarchy) Engine.ActivationChanged(this, value, true);
	}

	public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
	// By name: a UnityEngine type first, then any loaded type of that full or plain name.
	public Component AddComponent(string className) {
		Type t = Engine.FindType("UnityEngine." + className) ?? Engine.FindType(className);
		if (t == null) { Debug.LogError("AddComponent: no component class named " + className); return null; }
		return AddComponent(t);
	}
	public Component AddComponent(Type type) {
		Component c = (Component)Activator.CreateInstance(type, true);
		c._gameObject = this;
		_components.Add(c);
		if (c is MonoBehaviour b) {
			Engine._behaviours.Add(b);
			if (activeInHierarchy) Engine.Activate(b);
		}
		c.OnAdded();
		return c;
	}

	public T GetComponent<T>() {
		foreach (Component c in _components) if (c is T t && !c._destroyed) return t;
		return default(T);
	}
	public Component GetComponent(Type type) {
		foreach (Component c in _components) if (type.IsInstanceOfType(c) && !c._destroyed) return c;
		return null;
	}

	// Calls the method of that name (public or not) on every component that has one.
	public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
		bool found = false;
		// Components on an inactive object are called here too, while Unity sends no messages to
		// inactive objects.
		foreach (Component c in _components.ToArray()) {
			MethodInfo m = Engine.FindMethod(c.GetType(), methodName, -1);
			if (m == null || c._destroyed) continue;
			found = true;
			try { m.Invoke(c, m.GetParameters().Length == 0 ? null : new object[] { value }); }
			catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		}
		if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
	}

	internal GameObject Clone() {
		Dictionary<Object, Object> map = new Dictionary<Object, Object>();
		GameObject copy = CloneTree(null, map);
		copy.name = name + "(Clone)";
		// References to objects of the copied tree point into the copy, as Unity does.
		foreach (Object o in map.Values) {
			if (!(o is Component c)) continue;
			for (Type t = c.GetType(); t != null && t != typeof(Object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.FieldType.IsValueType || f.DeclaringType == typeof(Component) || f.DeclaringType == typeof(Transform)) continue;
					// Only fields whose value is itself an Object are remapped; Unity also remaps
					// such references held inside serialized arrays and lists.
					if (f.GetValue(c) is Object v && map.TryGetValue(v, out Object nv)) f.SetValue(c, nv);
				}
			}
		}
		if (_active) { copy._active = false; copy.SetActive(true); }
		return copy;
	}

	GameObject CloneTree(Transform parent, Dictionary<Object, Object> map) {
		GameObject go = new GameObject(name) { _active = false, layer = layer };
		map[this] = go;
		Transform src = transform, dst = go.transform;
		map[src] = dst;
		dst._localPosition = src._localPosition; dst._localRotation = src._localRotation; dst._localScale = src._localScale;
		if (parent != null) { dst._parent = parent; parent._children.Add(dst); }
		foreach (Component c in _components) {
			if (c is Transform || c._destroyed) continue;
			Component k = c.CloneFor(go);
			map[c] = k;
			go._components.Add(k);
			if (k is MonoBehaviour b) Engine._behaviours.Add(b);
		}
		foreach (Transform child in src._children) {
			GameObject cc = child.gameObject.CloneTree(dst, map);
			cc._active = child.gameObject._active;
		}
		return go;
	}

	internal void DestroyNow() {
		if (_destroyed) return;
		foreach (Transform child in transform._children.ToArray()) child.gameObject.DestroyNow();
		for (int i = _components.Count - 1; i >= 0; i--) _components[i].DestroyNow(false);
		Transform p = transform._parent;
		if (p != null) p._children.Remove(transform);
		_destroyed = true;
		Engine._objects.Remove(this);
	}
}

public class Component : Object {
	internal GameObject _gameObject;
	public GameObject gameObject { get { return _gameObject; } }
	public Transform transform { get { return _gameObject.transform; } }
	public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }
	public Renderer renderer { get { return GetComponent<Renderer>(); } }
	public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }

	internal virtual void OnAdded() { }
	internal virtual Component CloneFor(GameObject go) {
		// MemberwiseClone copies every field, private and non-serialized ones included, and shares
		// any list or array with the original, whereas Unity's Instantiate copies only serialized
		// fields and gives the clone its own collections.
		Component c = (Component)MemberwiseClone();
		c._gameObject = go;
		return c;
	}
	internal virtual void DestroyNow(bool detach) {
		if (_destroyed) return;
		// Destroying a Transform here destroys its whole GameObject; Unity refuses to destroy a
		// Transform and logs an error instead.
		if (this is Transform && detach) { _gameObject.DestroyNow(); return; }
		// Only OnDestroy is sent; Unity first sends OnDisable to an enabled behaviour on an active
		// object.
		if (this is MonoBehaviour b) Engine.Destroyed(b);
		_destroyed = true;
		if (detach) _gameObject._components.Remove(this);
	}
}

public class Transform : Component {
	internal Transform _parent;
	internal List<Transform> _children = new List<Transform>();
	internal Vector3 _localPosition, _localScale = Vector3.one;
	internal Quaternion _localRotation = Quaternion.identity;

	/// <summary>
	/// There is only a setter here, so localScale cannot be read, unlike Unity's read-write
	/// property.
	/// </summary>
	public Vector3 localScale { set { _localScale = value; } }
	public Vector3 lossyScale { get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); } }
	public Quaternion rotation {
		get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
		set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
	}
	public Vector3 position {
		get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
		set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
	}
	/// <summary>
	/// The setter takes the shortest turn from world forward, so the roll can differ from Unity,
	/// which uses Quaternion.LookRotation and keeps world up as up.
	/// </summary>
	public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.FromToRotation(Vector3.forward, value); } }
	public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
	public Vector3 InverseTransformPoint(Vector3 p) {
		Vector3 s = lossyScale, v = Quaternion.Inverse(rotation) * (p - position);
		return new Vector3(s.x != 0 ? v.x / s.x : 0, s.y != 0 ? v.y / s.y : 0, s.z != 0 ? v.z / s.z : 0);
	}
	public Transform parent { get { return _parent; } }
}

public class Behaviour : Component {
	bool _enabled = true;
	/// <summary>
	/// There is no setter here and the value stays true, so behaviours cannot be switched off and
	/// no OnEnable or OnDisable follows a change of enabled, unlike Unity.
	/// </summary>
	public bool enabled { get { return _enabled; } }
}

public class YieldInstruction { }
public class WaitForSeconds : YieldInstruction {
	internal float _seconds;
	public WaitForSeconds(float seconds) { _seconds = seconds; }
}
public class Coroutine : YieldInstruction {
	internal MonoBehaviour _owner;
	internal IEnumerator _routine;
	internal object _wait;
	internal float _until;
	internal int _frame;
	internal bool _done;
}

public class MonoBehaviour : Behaviour {
	internal bool _awoken, _started;
	public bool useGUILayout = true;

	internal override Component CloneFor(GameObject go) {
		MonoBehaviour b = (MonoBehaviour)base.CloneFor(go);
		b._awoken = b._started = false;
		return b;
	}

	// Runs to the first yield now; later steps are resumed by Engine.Frame.
	public Coroutine StartCoroutine(IEnumerator routine) {
		Coroutine c = new Coroutine { _owner = this, _routine = routine };
		Engine._routines.Add(c);
		Engine.Step(c);
		return c;
	}
}

// The host's side of the engine: it drives frames, resets the world between tests and sends app pause.
public static class Engine {
	internal static List<GameObject> _objects = new List<GameObject>();
	internal static List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
	internal static List<Coroutine> _routines = new List<Coroutine>();
	internal static List<KeyValuePair<Object, float>> _destroys = new List<KeyValuePair<Object, float>>();
	static Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();

	// One frame: time, input edges, pending Start, Update, coroutines, pending Start, LateUpdate, due destroys.
	public static void Frame(float deltaTime = 1f / 60f) {
		Time.Advance(deltaTime);
		Input.BeginFrame();
		RunStarts();
		foreach (MonoBehaviour b in _behaviours.ToArray()) if (Running(b)) Call(b, "Update");
		foreach (Coroutine c in _routines.ToArray()) {
			if (c._done || !Ready(c)) continue;
			Step(c);
		}
		_routines.RemoveAll(c => c._done);
		RunStarts();
		foreach (MonoBehaviour b in _behaviours.ToArray()) if (Running(b)) Call(b, "LateUpdate");
		foreach (KeyValuePair<Object, float> d in _destroys.ToArray()) {
			if (d.Value > Time.time) continue;
			_destroys.Remove(d);
			Object.DestroyImmediate(d.Key);
		}
	}

	// Destroys every live GameObject (without callbacks) and clears coroutines, input, time and caches.
	public static void Reset() {
		foreach (GameObject go in _objects.ToArray()) {
			go._destroyed = true;
			foreach (Component c in go._components) c._destroyed = true;
		}
		_objects.Clear(); _behaviours.Clear(); _routines.Clear(); _destroys.Clear();
		Time.Reset(); Input.Reset(); Resources.Reset(); PlayerPrefs.Reload();
		Application.lastURL = null; Application.quitRequested = false;
	}

	public static void ApplicationPause(bool paused) {
		foreach (MonoBehaviour b in _behaviours.ToArray()) if (b._awoken && !b._destroyed && b.gameObject.activeInHierarchy) Call(b, "OnApplicationPause", paused);
	}

	static bool Running(MonoBehaviour b) { return b._started && !b._destroyed && b.enabled && b.gameObject.activeInHierarchy; }

	static void RunStarts() {
		bool any = true;
		while (any) {
			any = false;
			foreach (MonoBehaviour b in _behaviours.ToArray()) {
				if (b._started || !b._awoken || b._destroyed || !b.enabled || !b.gameObject.activeInHierarchy) continue;
				b._started = any = true;
				Call(b, "Start");
			}
		}
	}

	internal static void Activate(MonoBehaviour b) {
		if (!b._awoken) { b._awoken = true; Call(b, "Awake"); }
		if (b.enabled && !b._destroyed) Call(b, "OnEnable");
	}

	// Awake/OnEnable or OnDisable for the behaviours of a tree whose active state changed.
	internal static void ActivationChanged(GameObject go, bool active, bool top) {
		if (!top && !go._active) return;
		foreach (Component c in go._components.ToArray()) {
			if (!(c is MonoBehaviour b) || b._destroyed) continue;
			if (active) Activate(b);
			else {
				if (b._awoken && b.enabled) Call(b, "OnDisable");
				foreach (Coroutine r in _routines) if (ReferenceEquals(r._owner, b)) r._done = true;
			}
		}
		foreach (Transform t in go.transform._children.ToArray()) ActivationChanged(t.gameObject, active, false);
	}

	internal static void Destroyed(MonoBehaviour b) {
		if (b._awoken) Call(b, "OnDestroy");
		foreach (Coroutine r in _routines) if (ReferenceEquals(r._owner, b)) r._done = true;
		_behaviours.Remove(b);
	}

	static bool Ready(Coroutine c) {
		if (c._owner._destroyed || !c._owner.gameObject.activeInHierarchy) { c._done = true; return false; }
		if (Time.frameCount <= c._frame) return false;
		if (c._wait is WaitForSeconds) return Time.time >= c._until;
		// A coroutine waiting on a WWW waits for the fetch itself, so the game's frames do not race it.
		if (c._wait is WWW w) { w.WaitDone(); return true; }
		if (c._wait is Coroutine o) return o._done;
		return true;
	}

	internal static void Step(Coroutine c) {
		try {
			if (!c._routine.MoveNext()) { Finish(c); return; }
		} catch (Exception e) {
			Debug.LogException(e);
			Finish(c);
			return;
		}
		c._wait = c._routine.Current;
		c._frame = Time.frameCount;
		if (c._wait is WaitForSeconds s) c._until = Time.time + s._seconds;
	}

	// A coroutine waiting on one that ends goes on at once, as in Unity.
	static void Finish(Coroutine c) {
		c._done = true;
		foreach (Coroutine w in _routines.ToArray()) if (!w._done && ReferenceEquals(w._wait, c) && !w._owner._destroyed) Step(w);
	}

	// Calls a lifecycle method (private or not) found by reflection; its exception is logged.
	internal static void Call(MonoBehaviour b, string name, params object[] args) {
		MethodInfo m = FindMethod(b.GetType(), name, args.Length);
		if (m == null) return;
		try {
			object r = m.Invoke(b, args.Length == 0 ? null : args);
			if (r is IEnumerator e && name == "Start") b.StartCoroutine(e);
		} catch (TargetInvocationException e) {
			Debug.LogException(e.InnerException);
		}
	}

	// The instance method of that name declared on the type or a base class; paramCount -1: 0 or 1 parameters.
	internal static MethodInfo FindMethod(Type type, string name, int paramCount) {
		var key = (type, name, paramCount);
		if (_methods.TryGetValue(key, out MethodInfo found)) return found;
		for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType) {
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				int n = m.GetParameters().Length;
				if (m.Name == name && !m.IsGenericMethod && (paramCount < 0 ? n <= 1 : n == paramCount)) { found = m; break; }
			}
			if (found != null) break;
		}
		_methods[key] = found;
		return found;
	}

	internal static Type FindType(string fullName) {
		foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
			Type t = a.GetType(fullName);
			if (t != null) return t;
		}
		return null;
	}
}

}
