// Test helpers: start the game as the example host does, find and tap what the page shows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play {
	static TimeServer server;
	static int port;
	static string dataPath;

	static Play() {
		server = new TimeServer(0);
		port = server.Port;
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port);
	}

	public static bool ServerUp {
		set {
			if (value && server == null) {
				server = new TimeServer(port);
			} else if (!value && server != null) {
				server.Stop();
				server = null;
			}
		}
	}

	// A first start on a new phone: fresh saved data, the menu shown.
	public static void Start() {
		ServerUp = true;
		dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataPath);
		Restart();
	}

	// The app started again on the same phone: saved data kept.
	public static void Restart() {
		com.pridelio.Base.completePurchases = false;
		SceneLoader.Load(dataPath);
		WaitFor(() => Core.instance.now != default(DateTime) || server == null, 3f);
	}

	public static FContainer Page {
		get { return Core.instance.page; }
	}

	public static void Wait(float seconds) {
		SceneLoader.Wait(seconds);
	}

	// Runs frames until the condition holds (the WWW fetch runs on another thread).
	public static void WaitFor(Func<bool> condition, float seconds) {
		DateTime end = DateTime.Now.AddSeconds(seconds);
		while (!condition() && DateTime.Now < end) {
			SceneLoader.Frames(1);
			System.Threading.Thread.Sleep(2);
		}
	}

	public static List<T> Find<T>(Func<T, bool> match) where T : FNode {
		List<T> found = new List<T>();
		Collect(Futile.stage, match, found);
		return found;
	}

	static void Collect<T>(FContainer container, Func<T, bool> match, List<T> found) where T : FNode {
		for (int i = 0; i < container.GetChildCount(); i++) {
			FNode node = container.GetChildAt(i);
			if (!node.isVisible) {
				continue;
			}
			if (node is T && match((T)node)) {
				found.Add((T)node);
			}
			if (node is FContainer && !(node is FButton)) {
				Collect((FContainer)node, match, found);
			}
		}
	}

	public static List<FButton> Buttons(string element) {
		return Find<FButton>(b => b.sprite.element.name == element);
	}

	public static List<FSprite> Sprites(string element) {
		return Find<FSprite>(s => s.element.name == element);
	}

	public static bool Shows(string element) {
		return Sprites(element).Count > 0 || Buttons(element).Count > 0;
	}

	public static void Tap(FNode node) {
		Vector2 p = node.LocalToGlobal(Vector2.zero);
		SceneLoader.Tap(p.x, p.y);
	}

	// Taps the last (topmost) shown button with that image, then lets the game settle.
	public static void TapButton(string element, float settle = 0.5f) {
		List<FButton> found = Buttons(element);
		Assert.True(found.Count > 0, "no button " + element + " on\n" + ScreenPrinter.Print());
		Tap(found[found.Count - 1]);
		Wait(settle);
	}

	public static string Coins {
		get { return Functions.LoadData("coin"); }
	}
}
