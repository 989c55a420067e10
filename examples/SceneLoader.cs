// The host's part: loads the scene as the engine would and drives its frame loop and input.
using System;
using UnityEngine;

namespace Host {
	public static class SceneLoader {
		// The particle objects that Core.Awake finds by name.
		static readonly string[] particles = {
			"singlePuzzleEffect", "FX Explosion Fireball 1 Large", "FX_Mix", "FX Fire Glow",
			"Bomb", "Levelup", "FireL", "FireR"
		};

		public const float FrameTime = 1f / 60f;

		// Builds the scene: the particle objects, then the object holding Futile and Core.
		// Core.Awake runs on AddComponent and Core.Start on the first frame, which shows the menu.
		public static Core Load(string dataPath) {
			Engine.Reset();
			if (dataPath != null) {
				Application.persistentDataPath = dataPath;
				Engine.Reset();
			}
			foreach (string name in particles) {
				new GameObject(name).AddComponent<ParticleSystem>();
			}
			GameObject main = new GameObject("Futile");
			main.AddComponent<Futile>();
			Core core = main.AddComponent<Core>();
			core.LevelData = Resources.Load("LevelData") as TextAsset;
			Engine.Frame(FrameTime);
			return core;
		}

		public static void Frames(int count) {
			for (int i = 0; i < count; i++) {
				Engine.Frame(FrameTime);
			}
		}

		public static void Wait(float seconds) {
			Frames(Mathf.CeilToInt(seconds / FrameTime));
		}

		// Stage coordinates (origin at the centre) to screen pixels (origin bottom-left).
		static Vector3 ToScreen(float x, float y) {
			return new Vector3(x * Futile.displayScale + Screen.width / 2f, y * Futile.displayScale + Screen.height / 2f, 0);
		}

		public static void Tap(float x, float y) {
			Input.mousePosition = ToScreen(x, y);
			Input.SetMouseButton(true);
			Frames(1);
			Input.SetMouseButton(false);
			Frames(1);
		}

		public static void Drag(float x1, float y1, float x2, float y2, int steps = 10) {
			Input.mousePosition = ToScreen(x1, y1);
			Input.SetMouseButton(true);
			Frames(1);
			for (int i = 1; i <= steps; i++) {
				float t = (float)i / steps;
				Input.mousePosition = ToScreen(x1 + (x2 - x1) * t, y1 + (y2 - y1) * t);
				Frames(1);
			}
			Input.SetMouseButton(false);
			Frames(1);
		}

		public static void Back() {
			Input.PressKey(KeyCode.Escape);
			Frames(1);
		}
	}
}
