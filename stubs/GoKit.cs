// Stands in for GoKit (the Go tween library): tweens of float properties run frame by frame, plus GoSpline read from a text route.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

public enum GoEaseType { Linear, QuadOut, CircIn, CircOut, ExpoOut, QuintOut, BackOut }
public enum GoLoopType { RestartFromBeginning, PingPong }
public enum GoUpdateType { Update, LateUpdate }
public enum GoDuplicatePropertyRuleType { None, RemoveRunningProperty }
public enum GoLogLevel { None, Warn = 2 }

// One property to tween: its name, the given value and whether that value is added to the start.
public class GoFloatProperty {
	public string name;
	public float value;
	public bool isRelative;
	internal PropertyInfo property;
	internal FieldInfo field;
	internal float start, end;

	internal void bind(object target) {
		Type type = target.GetType();
		property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
		if (property == null) field = type.GetField(name, BindingFlags.Public | BindingFlags.Instance);
		if (property == null && field == null) throw new ArgumentException("GoKit: " + type.Name + " has no public property or field " + name);
	}

	internal float get(object target) {
		return Convert.ToSingle(property != null ? property.GetValue(target) : field.GetValue(target));
	}

	internal void set(object target, float v) {
		if (property != null) property.SetValue(target, v); else field.SetValue(target, v);
	}
}

public class GoTweenConfig {
	internal List<GoFloatProperty> properties = new List<GoFloatProperty>();
	internal float delay;
	internal int iterations = 1;
	internal GoLoopType loopType = GoLoopType.RestartFromBeginning;
	internal GoEaseType? easeType;
	internal GoUpdateType updateType = GoUpdateType.Update;
	internal Action<AbstractGoTween> onStartAction, onCompleteAction;

	public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false) {
		properties.Add(new GoFloatProperty { name = propertyName, value = endValue, isRelative = isRelative });
		return this;
	}
	public GoTweenConfig setDelay(float seconds) { delay = seconds; return this; }
	public GoTweenConfig setEaseType(GoEaseType type) { easeType = type; return this; }
	public GoTweenConfig setIterations(int count, GoLoopType type) { iterations = count; loopType = type; return this; }
	public GoTweenConfig setUpdateType(GoUpdateType type) { updateType = type; return this; }
	/// <summary>
	/// The id is ignored in this stub, while GoKit's config stores it on the tween it makes.
	/// </summary>
	public GoTweenConfig setId(int value) { return this; }
	public GoTweenConfig onStart(Action<AbstractGoTween> action) { onStartAction = action; return this; }
	public GoTweenConfig onComplete(Action<AbstractGoTween> action) { onCompleteAction = action; return this; }
}

public abstract class AbstractGoTween {
	public float duration;
	public int iterations;
	public GoLoopType loopType;
	public GoUpdateType updateType;
	public bool isComplete { get; internal set; }
}

public class GoTween : AbstractGoTween {
	public object target { get; private set; }
	public GoEaseType easeType;
	internal List<GoFloatProperty> properties;
	Action<AbstractGoTween> onStartAction, onCompleteAction;
	bool started;
	float delayLeft, elapsed;
	int iteration;

	public GoTween(object target, float duration, GoTweenConfig config) {
		this.target = target;
		this.duration = duration;
		properties = config.properties;
		foreach (GoFloatProperty p in properties) p.bind(target);
		delayLeft = config.delay;
		iterations = config.iterations;
		loopType = config.loopType;
		updateType = config.updateType;
		easeType = config.easeType ?? Go.defaultEaseType;
		onStartAction = config.onStartAction;
		onCompleteAction = config.onCompleteAction;
	}

	internal bool animates(string name) {
		foreach (GoFloatProperty p in properties) if (p.name == name) return true;
		return false;
	}

	// Advances the tween by dt seconds; returns true when its last iteration has ended.
	internal bool update(float dt) {
		if (!started) {
			delayLeft -= dt;
			if (delayLeft > 0) return false;
			dt = -delayLeft;
			started = true;
			foreach (GoFloatProperty p in properties) {
				p.start = p.get(target);
				p.end = p.isRelative ? p.start + p.value : p.value;
			}
			if (onStartAction != null) onStartAction(this);
			if (isComplete) return false;
		}
		elapsed += dt;
		if (duration > 0) {
			while (elapsed >= duration && (iterations < 0 || iteration + 1 < iterations)) {
				elapsed -= duration;
				iteration++;
			}
		}
		bool done = iterations >= 0 && (duration <= 0 || elapsed >= duration);
		bool forward = loopType != GoLoopType.PingPong || iteration % 2 == 0;
		float t = done ? 1f : elapsed / duration;
		float e = ease(easeType, forward ? t : 1f - t);
		foreach (GoFloatProperty p in properties) {
			if (done) p.set(target, forward ? p.end : p.start);
			else p.set(target, p.start + (p.end - p.start) * e);
		}
		return done;
	}

	internal void complete() {
		if (onCompleteAction != null) onCompleteAction(this);
	}

	// Plain easing formulas on t from 0 to 1.
	public static float ease(GoEaseType type, float t) {
		switch (type) {
		case GoEaseType.QuadOut: return -t * (t - 2f);
		case GoEaseType.CircIn: return 1f - Mathf.Sqrt(1f - t * t);
		case GoEaseType.CircOut: return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
		case GoEaseType.ExpoOut: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
		case GoEaseType.QuintOut: { float u = t - 1f; return u * u * u * u * u + 1f; }
		case GoEaseType.BackOut: { const float s = 1.70158f; float u = t - 1f; return u * u * ((s + 1f) * u + s) + 1f; }
		default: return t;
		}
	}
}

// The tween runner: a behaviour on a GameObject of its own, made on first use.
public class Go : MonoBehaviour {
	public static GoEaseType defaultEaseType = GoEaseType.Linear;
	public static GoDuplicatePropertyRuleType duplicatePropertyRule = GoDuplicatePropertyRuleType.None;
	public static GoLogLevel logLevel = GoLogLevel.Warn;

	static Go _instance;
	static List<GoTween> _tweens = new List<GoTween>();

	// The running tweens; dropped when the runner's GameObject has been destroyed.
	static List<GoTween> tweens {
		get {
			if (_instance == null) _tweens.Clear();
			return _tweens;
		}
	}

	static void ensureRunner() {
		if (_instance != null) return;
		_tweens.Clear();
		_instance = new GameObject("GoKit").AddComponent<Go>();
	}

	public static GoTween to(object target, float duration, GoTweenConfig config) {
		ensureRunner();
		GoTween tween = new GoTween(target, duration, config);
		if (duplicatePropertyRule == GoDuplicatePropertyRuleType.RemoveRunningProperty) {
			foreach (GoTween other in _tweens.ToArray()) {
				if (other.target != target) continue;
				foreach (GoFloatProperty p in tween.properties) {
					if (other.animates(p.name)) { remove(other); break; }
				}
			}
		}
		_tweens.Add(tween);
		return tween;
	}

	static void remove(GoTween tween) {
		tween.isComplete = true;
		_tweens.Remove(tween);
	}

	public static void killAllTweensWithTarget(object target) {
		foreach (GoTween t in tweensWithTarget(target)) remove(t);
	}

	public static List<GoTween> tweensWithTarget(object target, bool traverseCollections = false) {
		// traverseCollections is ignored here, so only plain tweens are searched, unlike GoKit,
		// which can also look inside chains and flows.
		return tweens.FindAll(t => t.target == target);
	}

	void Update() { run(GoUpdateType.Update); }
	void LateUpdate() { run(GoUpdateType.LateUpdate); }

	// Runs over a copy so callbacks may add or kill tweens; a finished tween leaves the list
	// before its onComplete runs, so an exception there leaves the list whole.
	static void run(GoUpdateType type) {
		float dt = Time.deltaTime;
		foreach (GoTween t in tweens.ToArray()) {
			if (t.isComplete || t.updateType != type) continue;
			if (t.update(dt) && !t.isComplete) {
				remove(t);
				t.complete();
			}
		}
	}
}

// A path of nodes read from a Resources text file: one node a line, "x y" or "x y z",
// numbers split by spaces or commas; blank lines skipped.
public class GoSpline {
	public List<Vector3> nodes = new List<Vector3>();

	/// <summary>
	/// closePath is ignored here, while GoKit's GoSpline joins the last node back to the first when
	/// it is true.
	/// </summary>
	public GoSpline(string routeFile, bool closePath = false) {
		TextAsset asset = (TextAsset)Resources.Load(routeFile);
		foreach (string line in asset.text.Split('\n')) {
			string[] parts = line.Split(new[] { ' ', ',', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0) continue;
			float x = float.Parse(parts[0], CultureInfo.InvariantCulture);
			float y = float.Parse(parts[1], CultureInfo.InvariantCulture);
			float z = parts.Length > 2 ? float.Parse(parts[2], CultureInfo.InvariantCulture) : 0f;
			nodes.Add(new Vector3(x, y, z));
		}
	}
}
