// The host's part: starts the game, reads typed commands in stage coordinates and prints the page.
using System;
using System.Globalization;
using UnityEngine;

namespace Host {
	public static class Program {
		const string Help = "commands: tap X Y | drag X1 Y1 X2 Y2 | wait SECONDS | back | background | foreground | show | quit";

		public static int Main(string[] args) {
			string data = null;
			// The loop stops one short of the end, so a flag given last without a value is
			// ignored. "--size" takes width and height joined by 'x': "640x960" becomes 640 by
			// 960.
			for (int i = 0; i + 1 < args.Length; i++) {
				if (args[i] == "--data") {
					data = args[i + 1];
				} else if (args[i] == "--size") {
					string[] wh = args[i + 1].Split('x');
					Screen.SetResolution(int.Parse(wh[0]), int.Parse(wh[1]), false);
				}
			}
			// Half a second of frames after loading lets the first page finish showing before it
			// is printed.
			SceneLoader.Load(data);
			SceneLoader.Wait(0.5f);
			Console.WriteLine(Help);
			Console.Write(ScreenPrinter.Print());
			string line;
			while ((line = Console.ReadLine()) != null) {
				// Extra spaces and tabs are dropped, so blank lines are skipped.
				string[] w = line.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (w.Length == 0) {
					continue;
				}
				Console.WriteLine("> " + line.Trim());
				try {
					if (!Run(w)) {
						return 0;
					}
				} catch (FormatException) {
					// An unknown command or a bad number (FormatException) or a missing argument
					// (IndexOutOfRangeException) prints the help and skips printing the page.
					Console.WriteLine(Help);
					continue;
				} catch (IndexOutOfRangeException) {
					Console.WriteLine(Help);
					continue;
				}
				// Checked after every command, since a tap or back may have made the game quit.
				if (Application.quitRequested) {
					Console.WriteLine("(the game quit)");
					return 0;
				}
				Console.Write(ScreenPrinter.Print());
			}
			return 0;
		}

		static float F(string s) {
			// The invariant culture makes "1.5" parse the same under any system locale.
			return float.Parse(s, CultureInfo.InvariantCulture);
		}

		// Each command lets the game settle for half a second afterwards, so tweens and delayed
		// page changes have run before the page is printed.
		static bool Run(string[] w) {
			switch (w[0]) {
			case "tap":
				SceneLoader.Tap(F(w[1]), F(w[2]));
				break;
			case "drag":
				SceneLoader.Drag(F(w[1]), F(w[2]), F(w[3]), F(w[4]));
				break;
			case "wait":
				// Waiting returns here, so it skips the extra half-second settle below.
				SceneLoader.Wait(F(w[1]));
				return true;
			case "back":
				SceneLoader.Back();
				break;
			case "background":
				Engine.ApplicationPause(true);
				break;
			case "foreground":
				Engine.ApplicationPause(false);
				break;
			case "show":
				return true;
			case "quit":
				return false;
			default:
				throw new FormatException();
			}
			SceneLoader.Wait(0.5f);
			return true;
		}
	}
}
