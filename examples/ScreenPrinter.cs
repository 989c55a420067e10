// The host's part: prints the current page as text, since the stand-in draws nothing.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Host {
	public static class ScreenPrinter {
		public static string Print() {
			StringBuilder sb = new StringBuilder();
			FContainer page = Core.instance.page;
			// The header names the current page's type, or "(none)" when there is none.
			sb.AppendLine("== " + (page == null ? "(none)" : page.GetType().Name) + " ==" + (FSoundManager.isMuted ? "  (music muted)" : ""));
			Walk(Futile.stage, "", sb);
			// Text objects are found by type rather than through the node tree, and each is listed
			// after the tree.
			foreach (HSysLabel label in UnityEngine.Object.FindObjectsOfType<HSysLabel>()) {
				TextMesh mesh = label.GetComponent<TextMesh>();
				// A label's TextMesh text, when it has one, is preferred over its own text.
				string shown = mesh != null ? mesh.text : label.text;
				if (label.gameObject.activeSelf && !string.IsNullOrEmpty(shown)) {
					AppendText(sb, shown, label.transform.position);
				}
			}
			foreach (SysFontText text in UnityEngine.Object.FindObjectsOfType<SysFontText>()) {
				if (text.gameObject.activeSelf && !string.IsNullOrEmpty(text.Text)) {
					AppendText(sb, text.Text, text.transform.position);
				}
			}
			return sb.ToString();
		}

		static void AppendText(StringBuilder sb, string text, Vector3 p) {
			// Newlines are written as "\n" so each text stays on one line of output.
			sb.AppendLine("text \"" + text.Replace("\n", "\\n") + "\" " + At(p.x, p.y));
		}

		static string At(float x, float y) {
			// Positions round to whole units: 12.6 prints as 13.
			return "(" + Mathf.RoundToInt(x) + "," + Mathf.RoundToInt(y) + ")";
		}

		static string At(FNode node) {
			Vector2 p = node.LocalToGlobal(Vector2.zero);
			return At(p.x, p.y);
		}

		// Sprites, buttons and labels whose centre lies beyond the screen's edge by more than the
		// placeholder's half size are not shown.
		static bool OnScreen(FNode node) {
			Vector2 p = node.LocalToGlobal(Vector2.zero);
			// With a half width of 320, centres between -370 and 370 in x count as on screen.
			return Mathf.Abs(p.x) <= Futile.screen.halfWidth + 50 && Mathf.Abs(p.y) <= Futile.screen.halfHeight + 50;
		}

		static void Walk(FContainer container, string indent, StringBuilder sb) {
			for (int i = 0; i < container.GetChildCount(); i++) {
				FNode node = container.GetChildAt(i);
				// An invisible node is skipped with everything under it. Plain containers are
				// walked wherever they sit, since their children may still be on screen; buttons
				// and HLabels are tested like leaves.
				if (!node.isVisible || (!(node is FContainer) || node is FButton || node is HLabel) && !OnScreen(node)) {
					continue;
				}
				// Buttons come before the container case, so their own sprite is not walked and
				// listed again.
				if (node is FButton) {
					FButton button = (FButton)node;
					sb.AppendLine(indent + "button " + button.sprite.element.name + " " + At(node) + (button.isEnable ? "" : " disabled"));
				} else if (node is HLabel) {
					sb.AppendLine(indent + "label " + ((HLabel)node).text + " " + At(node));
				} else if (node is FLabel) {
					sb.AppendLine(indent + "label \"" + ((FLabel)node).text + "\" " + At(node));
				} else if (node is FSprite) {
					FSprite sprite = (FSprite)node;
					// Sprites of zero size or fully transparent draw nothing and are left out.
					if (sprite.width != 0 && sprite.height != 0 && sprite.alpha > 0) {
						sb.AppendLine(indent + "sprite " + sprite.element.name + " " + At(node));
					}
				} else if (node is FContainer) {
					string name = node.GetType().Name;
					// Plain FContainers add neither a line nor indent; any subclass, such as a
					// page, prints its type name and indents its children two spaces.
					bool shown = name != "FContainer";
					if (shown) {
						sb.AppendLine(indent + "[" + name + "]");
					}
					Walk((FContainer)node, shown ? indent + "  " : indent, sb);
				}
			}
		}
	}
}
