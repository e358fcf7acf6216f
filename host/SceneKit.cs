using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Host {
	/// <summary>
	/// Scene-building tools: UI objects, blank placeholder art, and Fill, which gives every field that
	/// the editor would have serialized the value a saved scene holds: lists, arrays, strings and
	/// [Serializable] objects are never null, and an unset object field gets the scene's existing
	/// component of that type or a child named after the field.
	/// </summary>
	public static class SceneKit {
		static readonly Assembly Game = typeof(Menu).Assembly;
		static Sprite blankSprite;

		public static Sprite BlankSprite {
			get {
				if (blankSprite == null) blankSprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
				return blankSprite;
			}
		}

		/// <summary>A UI object under parent, stretched over it.</summary>
		public static GameObject Ui(string name, Transform parent, params Type[] components) {
			var go = new GameObject(name, typeof(RectTransform));
			var rt = (RectTransform)go.transform;
			if (parent != null) rt.SetParent(parent, false);
			rt.anchorMin = Vector2.zero;
			rt.anchorMax = Vector2.one;
			rt.sizeDelta = Vector2.zero;
			foreach (Type t in components) go.AddComponent(t);
			return go;
		}

		public static T Ui<T>(string name, Transform parent) where T : Component {
			return Ui(name, parent, typeof(T)).GetComponent<T>();
		}

		/// <summary>An inactive root: built objects wake when it is switched on, with their fields set, as a loaded scene does.</summary>
		public static GameObject Root(string name) {
			GameObject go = Ui(name, null);
			go.SetActive(false);
			return go;
		}

		static bool Serialized(FieldInfo f) {
			if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		static IEnumerable<FieldInfo> Fields(Type t) {
			for (; t != null && t.Assembly == Game; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (Serialized(f)) yield return f;
		}

		/// <summary>Fills every component under root, and those it adds, as a saved scene would hold them.</summary>
		public static void Fill(GameObject root) {
			var queue = new Queue<Component>(root.GetComponentsInChildren<Component>(true));
			var all = new List<Component>(queue);
			while (queue.Count > 0) {
				Component c = queue.Dequeue();
				if (c == null || c.GetType().Assembly != Game) continue;
				foreach (FieldInfo f in Fields(c.GetType())) {
					object v = f.GetValue(c);
					if (v is UnityEngine.Object) { if ((UnityEngine.Object)v) continue; }
					else if (v != null) { FillData(v, 0); continue; }
					object nv = Make(f.FieldType, f.Name, c, all, queue);
					if (nv != null) f.SetValue(c, nv);
				}
			}
		}

		static object Make(Type t, string name, Component owner, List<Component> all, Queue<Component> queue) {
			if (t == typeof(string)) return "";
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
			if (t == typeof(Sprite)) return BlankSprite;
			if (t == typeof(Texture) || t == typeof(Texture2D)) return BlankSprite.texture;
			if (t == typeof(Material)) return new Material(Shader.Find("UI/Default"));
			if (t == typeof(Shader)) return Shader.Find("UI/Default");
			if (t == typeof(AnimationCurve)) return AnimationCurve.Linear(0, 0, 1, 1);
			if (t == typeof(GameObject)) return Child(name, owner).gameObject;
			if (t == typeof(Transform) || t == typeof(RectTransform)) return Child(name, owner);
			if (typeof(Component).IsAssignableFrom(t)) {
				Component found = all.FirstOrDefault(x => x != null && t.IsInstanceOfType(x) && x != owner && x.GetType().Assembly == Game);
				if (found != null) return found;
				if (t.IsAbstract) return null;
				Component made = Child(name, owner).gameObject.AddComponent(t);
				all.Add(made);
				queue.Enqueue(made);
				return made;
			}
			if (typeof(UnityEngine.Object).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsValueType) return null;
			if (t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null) {
				object o = Activator.CreateInstance(t);
				FillData(o, 0);
				return o;
			}
			return null;
		}

		static Transform Child(string name, Component owner) {
			Transform found = owner.transform.Find(name);
			return found != null ? found : Ui(name, owner.transform).transform;
		}

		/// <summary>Nested [Serializable] data: the same rule for plain values, no scene objects made.</summary>
		static void FillData(object o, int depth) {
			Type t = o.GetType();
			if (depth > 4 || t.Assembly != Game || typeof(UnityEngine.Object).IsAssignableFrom(t)) return;
			if (o is IList list) { foreach (object e in list) if (e != null && !(e is UnityEngine.Object)) FillData(e, depth + 1); return; }
			foreach (FieldInfo f in Fields(t)) {
				if (f.GetValue(o) != null) continue;
				Type ft = f.FieldType;
				if (ft == typeof(string)) f.SetValue(o, "");
				else if (ft.IsArray) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(ft));
				else if (ft == typeof(AnimationCurve)) f.SetValue(o, AnimationCurve.Linear(0, 0, 1, 1));
				else if (!typeof(UnityEngine.Object).IsAssignableFrom(ft) && ft.IsClass && ft.IsDefined(typeof(SerializableAttribute), false) && ft.GetConstructor(Type.EmptyTypes) != null) {
					object n = Activator.CreateInstance(ft);
					f.SetValue(o, n);
					FillData(n, depth + 1);
				}
			}
		}
	}
}
