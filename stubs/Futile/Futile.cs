// Stand-in for the Futile 2D framework: the Futile behaviour, its parameters, screen, atlas manager and sound manager.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Futile : MonoBehaviour {
	public static Futile instance;
	public static FStage stage;
	public static FScreen screen;
	public static FAtlasManager atlasManager;
	public static FTouchManager touchManager;
	public static float displayScale = 1f;
	public static float resourceScale = 1f;
	// Off while a popup or banner is shown: only buttons with data "yes" or "no" take a touch.
	public static bool buttonsTouchable = true;

	public event Action SignalUpdate;
	public event Action SignalLateUpdate;

	void Awake() {
		instance = this;
		stage = null;
		buttonsTouchable = true;
	}

	public void Init(FutileParams fparams) {
		screen = new FScreen(fparams);
		displayScale = screen.displayScale;
		resourceScale = screen.resourceScale;
		// This camera keeps Unity's default settings, while Futile sets up an orthographic camera
		// sized to the screen.
		new GameObject("FutileCamera").AddComponent<Camera>();
		atlasManager = new FAtlasManager();
		touchManager = new FTouchManager();
		stage = new FStage();
		FSoundManager.Init();
	}

	void Update() {
		if (stage == null) return;
		touchManager.Update();
		Fire(() => SignalUpdate);
	}

	void LateUpdate() {
		if (stage == null) return;
		Fire(() => SignalLateUpdate);
		stage.Redraw();
	}

	// Calls each handler of the signal as it was when firing began, skipping those removed meanwhile.
	static void Fire(Func<Action> signal) {
		Action start = signal();
		if (start == null) return;
		foreach (Delegate d in start.GetInvocationList()) {
			Action now = signal();
			if (now == null) return;
			if (Array.IndexOf(now.GetInvocationList(), d) >= 0) ((Action)d)();
		}
	}
}

public class FutileParams {
	public bool supportsLandscapeLeft, supportsLandscapeRight, supportsPortrait, supportsPortraitUpsideDown;
	public List<FResolutionLevel> resLevels = new List<FResolutionLevel>();
	public Vector2 origin = new Vector2(0.5f, 0.5f);

	public FutileParams(bool supportsLandscapeLeft, bool supportsLandscapeRight, bool supportsPortrait, bool supportsPortraitUpsideDown) {
		this.supportsLandscapeLeft = supportsLandscapeLeft;
		this.supportsLandscapeRight = supportsLandscapeRight;
		this.supportsPortrait = supportsPortrait;
		this.supportsPortraitUpsideDown = supportsPortraitUpsideDown;
	}

	public FResolutionLevel AddResolutionLevel(float maxLength, float displayScale, float resourceScale, string resourceSuffix) {
		FResolutionLevel level = new FResolutionLevel();
		level.maxLength = maxLength;
		level.displayScale = displayScale;
		level.resourceScale = resourceScale;
		level.resourceSuffix = resourceSuffix;
		int i = 0;
		while (i < resLevels.Count && resLevels[i].maxLength < maxLength) i++;
		resLevels.Insert(i, level);
		return level;
	}
}

public class FResolutionLevel {
	public float maxLength;
	public float displayScale;
	public float resourceScale;
	public string resourceSuffix;
}

// Screen size in pixels and in stage units; the stage origin sits at params.origin of the screen.
public class FScreen {
	public int pixelWidth, pixelHeight;
	public float width, height, halfWidth, halfHeight;
	public float displayScale = 1f, resourceScale = 1f;
	public Vector2 origin;
	public FResolutionLevel resLevel;

	public FScreen(FutileParams fparams) {
		// The sizes are read once, at construction, whereas Futile's FScreen checks the screen
		// again each frame and signals a resize.
		pixelWidth = Screen.width;
		pixelHeight = Screen.height;
		origin = fparams.origin;
		float length = Math.Max(pixelWidth, pixelHeight);
		foreach (FResolutionLevel level in fparams.resLevels) {
			resLevel = level;
			if (level.maxLength >= length) break;
		}
		if (resLevel != null) {
			displayScale = resLevel.displayScale;
			resourceScale = resLevel.resourceScale;
		}
		width = pixelWidth / displayScale;
		height = pixelHeight / displayScale;
		halfWidth = width / 2f;
		halfHeight = height / 2f;
	}

	// Screen pixels (origin bottom-left) to stage coordinates.
	public Vector2 ScreenToStage(Vector3 p) {
		return new Vector2((p.x - pixelWidth * origin.x) / displayScale, (p.y - pixelHeight * origin.y) / displayScale);
	}
}

// An image region; the art is missing, so every element is a blank square of one size.
public class FAtlasElement {
	public const float PlaceholderSize = 100f;
	public string name;
	public Rect sourceRect;
	public Vector2 sourceSize;
	public Vector2 uvTopLeft, uvTopRight, uvBottomLeft, uvBottomRight;

	public FAtlasElement Clone() {
		return (FAtlasElement)MemberwiseClone();
	}
}

public class FAtlasManager {
	public HashSet<string> loaded = new HashSet<string>();
	Dictionary<string, FAtlasElement> _elements = new Dictionary<string, FAtlasElement>();

	/// <summary>
	/// Loading only records the path here and reads no texture or atlas data, unlike Futile, which
	/// loads the texture and its elements.
	/// </summary>
	public void LoadAtlas(string atlasPath) { loaded.Add(atlasPath); }
	public void LoadImage(string imagePath) { loaded.Add(imagePath); }
	public void UnloadAtlas(string atlasPath) { loaded.Remove(atlasPath); }
	public void UnloadImage(string imagePath) { loaded.Remove(imagePath); }

	public FAtlasElement GetElementWithName(string elementName) {
		FAtlasElement e;
		// An unknown name gets a new blank placeholder element here, where Futile throws an
		// exception for an element it cannot find.
		if (!_elements.TryGetValue(elementName, out e)) {
			float s = FAtlasElement.PlaceholderSize;
			e = new FAtlasElement();
			e.name = elementName;
			e.sourceRect = new Rect(0, 0, s, s);
			e.sourceSize = new Vector2(s, s);
			e.uvTopLeft = new Vector2(0, 1);
			e.uvTopRight = new Vector2(1, 1);
			e.uvBottomLeft = new Vector2(0, 0);
			e.uvBottomRight = new Vector2(1, 0);
			_elements[elementName] = e;
		}
		return e;
	}
}

// Keeps what would be playing; there is no audio here.
public static class FSoundManager {
	public static AudioClip _currentMusicClip;
	public static float musicVolume = 1f;
	public static bool isMuted;
	public static string lastSound;

	public static void Init() {
		_currentMusicClip = null;
		isMuted = false;
		lastSound = null;
	}

	public static void PlayMusic(string resourceName) { PlayMusic(resourceName, 1f, true); }

	public static void PlayMusic(string resourceName, float volume, bool shouldRestartIfSameSongIsAlreadyPlaying) {
		if (_currentMusicClip != null && _currentMusicClip.name == resourceName && !shouldRestartIfSameSongIsAlreadyPlaying) return;
		_currentMusicClip = new AudioClip();
		_currentMusicClip.name = resourceName;
		musicVolume = volume;
	}

	/// <summary>
	/// Only the name is recorded and no sound plays, unlike Futile, which loads the clip from
	/// Resources and plays it.
	/// </summary>
	public static void PlaySound(string resourceName) {
		lastSound = resourceName;
	}

	public static void StopSound() { lastSound = null; }
	public static void MuteMusic() { isMuted = true; }
	public static void UnmuteMusic() { isMuted = false; }
}
