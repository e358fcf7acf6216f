using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host {
	/// <summary>
	/// Plays the Unity player's part and the phone's: registers the scenes, steps frames at a fixed
	/// rate and turns the player's touch lines into pointer events, Input state and slider moves.
	/// </summary>
	public class GamePlayer {
		public const float FrameTime = 1f / 30f;

		/// <summary>Starts a fresh engine with the game's scenes, its saves in prefsFile, on the first scene.</summary>
		public GamePlayer(string prefsFile, string firstScene = "LevelSelector") {
			Engine.Reset();
			// A fresh start, as a new process has it: the game's statics that outlive scenes.
			LoadingScreen.comeFrom = LoadingScreen.LoadingTo.Empty;
			LoadingScreen.loadShipConfig = false;
			LevelSelector.levelInfo = null;
			PapierAMusique.truePause = false;
			ConfigIngame.levelEnded = false;
			PlayerLifes.UsedExtraLife = false;
			GoodJob.asked = false;
			Player.newShip = false;
			PluginScript.StoreAnswer = PluginProps.InAppType.InAppFailed;
			PlayerPrefs.FilePath = prefsFile;
			Cloud.CloudSave.Register(new MyCloudBag(), prefsFile + ".cloud");
			Scenes.Register();
			SceneManager.LoadScene(firstScene);
			Step(2);
		}

		public void Step(int frames = 1) {
			for (int i = 0; i < frames; i++) Engine.Step(FrameTime);
		}

		public void Wait(float seconds) {
			Step(Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime)));
		}

		public GameObject Find(string path) {
			GameObject go = Engine.Find(path);
			if (go == null) throw new ArgumentException("no object at " + path);
			return go;
		}

		/// <summary>The n-th (from 0) shown object at path, in the order show lists them: a finger reaches only what is shown.</summary>
		GameObject Shown(string path, int n = 0) {
			var found = new List<GameObject>();
			foreach (GameObject root in Engine.RootObjects.ToList())
				if (root && root.activeSelf) Collect(root.transform, path.Trim('/').Split('/'), path.StartsWith("/"), found);
			if (n >= found.Count) throw new ArgumentException("no active object at " + path + (n > 0 ? " " + n : ""));
			return found[n];
		}

		static void Collect(Transform t, string[] parts, bool fromRoot, List<GameObject> found) {
			Transform up = t;
			int i = parts.Length - 1;
			while (i >= 0 && up != null && up.name == parts[i]) { up = up.parent; i--; }
			if (i < 0 && (!fromRoot || up == null)) found.Add(t.gameObject);
			for (int c = 0; c < t.childCount; c++)
				if (t.GetChild(c).gameObject.activeSelf) Collect(t.GetChild(c), parts, fromRoot, found);
		}

		/// <summary>The enabled handlers that take an event on go, as the engine's event system finds them: on go, or else on its nearest parent that has some.</summary>
		static List<T> Handlers<T>(GameObject go) where T : class {
			for (Transform t = go.transform; t != null; t = t.parent) {
				var hs = t.GetComponents<T>().Where(h => !(h is Behaviour) || ((Behaviour)(object)h).isActiveAndEnabled).ToList();
				if (hs.Count > 0) return hs;
			}
			return new List<T>();
		}

		public T Get<T>(string path) where T : Component {
			return Find(path).GetComponent<T>();
		}

		static PointerEventData Pointer(GameObject go) {
			var rt = go.transform as RectTransform;
			var p = new PointerEventData(null);
			p.position = rt != null ? (Vector2)rt.TransformPoint(rt.rect.center) : (Vector2)go.transform.position;
			p.pressPosition = p.position;
			return p;
		}

		/// <summary>Presses the finger on the object: Input's button goes down there and the object gets OnPointerDown.</summary>
		public void Press(string path, int n = 0) {
			GameObject go = Shown(path, n);
			var p = Pointer(go);
			Input.SetMouse(p.position, true);
			foreach (var h in Handlers<IPointerDownHandler>(go)) h.OnPointerDown(p);
			Step();
		}

		public void Release(string path, int n = 0) {
			GameObject go = Shown(path, n);
			var p = Pointer(go);
			Input.SetMouse(Input.mousePosition, false);
			foreach (var h in Handlers<IPointerUpHandler>(go)) h.OnPointerUp(p);
			Step();
		}

		/// <summary>A tap: down, up and click, as a finger lifted on the same object.</summary>
		public void Tap(string path, int n = 0) {
			Tap(Shown(path, n));
		}

		/// <summary>A tap on one object, for same-named copies the game makes at run time (cards, list items).</summary>
		public void Tap(GameObject go) {
			var p = Pointer(go);
			Input.SetMouse(p.position, true);
			foreach (var h in Handlers<IPointerDownHandler>(go)) h.OnPointerDown(p);
			Input.SetMouse(p.position, false);
			foreach (var h in Handlers<IPointerUpHandler>(go)) h.OnPointerUp(p);
			foreach (var h in Handlers<IPointerClickHandler>(go)) h.OnPointerClick(p);
			go.SendMessage("OnMouseUpAsButton");
			Step();
		}

		public void Slide(string path, float value) {
			GameObject go = Shown(path);
			var slider = go.GetComponent<Slider>();
			var scroll = go.GetComponent<ScrollRect>();
			if (slider != null) slider.value = value;
			else if (scroll != null) scroll.verticalNormalizedPosition = value;
			else go.GetComponent<Scrollbar>().value = value;
			Step();
		}

		/// <summary>Moves the finger (held down) to a screen point.</summary>
		public void Drag(float x, float y) {
			Input.SetMouse(new Vector3(x, y, 0), true);
			Step();
		}

		/// <summary>What a player would see: active objects with their texts and values, indented by depth.</summary>
		public string Show() {
			var sb = new StringBuilder();
			sb.AppendLine("[scene " + SceneManager.GetActiveScene().name + "]");
			foreach (GameObject root in Engine.RootObjects.ToList())
				if (root && root.activeSelf) Show(sb, root.transform, 0);
			return sb.ToString();
		}

		static void Show(StringBuilder sb, Transform t, int depth) {
			var line = new StringBuilder(new string(' ', depth * 2) + t.name);
			var text = t.GetComponent<Text>();
			if (text != null && text.enabled && !string.IsNullOrEmpty(text.text)) line.Append(" \"" + text.text.Replace("\n", " ") + "\"");
			var bullets = t.GetComponent<Bullets>();
			if (bullets != null && bullets.count > 0) line.Append(" (" + bullets.count + ")");
			var slider = t.GetComponent<Slider>();
			if (slider != null) line.Append(" [" + slider.value.ToString("0.##", CultureInfo.InvariantCulture) + "]");
			var button = t.GetComponent<Button>();
			if (button != null && !button.interactable) line.Append(" (disabled)");
			var image = t.GetComponent<Image>();
			if (image != null && image.enabled && image.fillAmount < 1f) line.Append(" fill=" + image.fillAmount.ToString("0.##", CultureInfo.InvariantCulture));
			sb.AppendLine(line.ToString());
			for (int i = 0; i < t.childCount; i++) {
				Transform c = t.GetChild(i);
				if (c.gameObject.activeSelf) Show(sb, c, depth + 1);
			}
		}

		// The count after a path (tap PATH N): which of the same-named shown objects.
		static int Nth(string[] w) {
			return w.Length > 2 ? int.Parse(w[2], CultureInfo.InvariantCulture) : 0;
		}

		/// <summary>Runs one line of touch input; returns false on quit.</summary>
		public bool Run(string line, TextWriter output) {
			string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0 || w[0].StartsWith("#")) return true;
			try {
				switch (w[0]) {
					case "tap": Tap(w[1], Nth(w)); break;
					case "press": Press(w[1], Nth(w)); break;
					case "release": Release(w[1], Nth(w)); break;
					case "slide": Slide(w[1], float.Parse(w[2], CultureInfo.InvariantCulture)); break;
					case "drag": Drag(float.Parse(w[1], CultureInfo.InvariantCulture), float.Parse(w[2], CultureInfo.InvariantCulture)); break;
					case "wait": Wait(float.Parse(w[1], CultureInfo.InvariantCulture)); break;
					case "show": output.Write(Show()); break;
					case "background": Engine.SetApplicationPause(true); Step(); break; // the phone sends the app away
					case "foreground": Engine.SetApplicationPause(false); Step(); break; // and brings it back
					case "quit": return false;
					default: output.WriteLine("unknown command: " + w[0]); break;
				}
			} catch (ArgumentException e) {
				output.WriteLine(e.Message);
			}
			return !Application.quitRequested;
		}
	}

	public static class Program {
		public static void Main(string[] args) {
			string prefs = Environment.GetEnvironmentVariable("GAME_PREFS") ?? Path.Combine(Environment.CurrentDirectory, "playerprefs.txt");
			var player = new GamePlayer(prefs);
			Console.WriteLine("started: " + SceneManager.GetActiveScene().name + " (commands: tap/press/release PATH [N], slide PATH V, drag X Y, wait S, show, background, foreground, quit)");
			string line;
			while ((line = Console.ReadLine()) != null && player.Run(line, Console.Out)) { }
			PlayerPrefs.Save();
		}
	}
}
