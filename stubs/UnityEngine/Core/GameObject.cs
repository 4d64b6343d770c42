// Stand-in for UnityEngine's GameObject (holds components; activation runs OnEnable/OnDisable).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isAsset, placeholder;
		internal int sceneHandle;
		bool _active = true;
		readonly Transform _transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, null) { }
		public GameObject(string name, params Type[] components)
		{
			_name = name ?? "";
			// Every object gets a RectTransform here, whereas Unity gives a plain Transform to
			// objects not made for UI.
			_transform = new RectTransform { go = this };
			this.components.Add(_transform);
			EngineHost.Register(this);
			if (components != null) foreach (var t in components) AddComponent(t);
		}

		public Transform transform => _transform;
		public GameObject gameObject => this;
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool isStatic { get; set; }
		public bool activeSelf => _active;
		public bool activeInHierarchy => _active && (_transform.par is null || _transform.par.go.activeInHierarchy);
		public Scene scene => new Scene(_transform.root.go.sceneHandle);
		public bool CompareTag(string tag) => this.tag == tag;

		public void SetActive(bool value)
		{
			if (_active == value) return;
			bool was = activeInHierarchy;
			_active = value;
			EngineHost.ActiveChanged(this, was);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type)) return _transform;
			if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type)) { Debug.LogError("AddComponent: '" + type.Name + "' is not a concrete component"); return null; }
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (rc.type != null && !rc.type.IsAbstract && rc.type != type && GetComponent(rc.type) is null) AddComponent(rc.type);
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			Serial.FillDefaults(c, 0);
			EngineHost.Added(c);
			return c;
		}

		public Component GetComponent(Type type) { foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c; return null; }
		public T GetComponent<T>() { foreach (var c in components) if (!c.destroyed && c is T t) return t; return default; }
		public T[] GetComponents<T>() { var l = new List<T>(); foreach (var c in components) if (!c.destroyed && c is T t) l.Add(t); return l.ToArray(); }
		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) { var l = new List<T>(); Collect(this, includeInactive, l, true); return l.Count > 0 ? l[0] : default; }
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); Collect(this, includeInactive, l, false); return l.ToArray(); }
		public T GetComponentInParent<T>()
		{
			for (var t = _transform; !(t is null); t = t.par) if (t.go.activeInHierarchy) { var c = t.go.GetComponent<T>(); if (c != null) return c; }
			return default;
		}
		static bool Collect<T>(GameObject g, bool inactive, List<T> l, bool first)
		{
			if (!inactive && !g.activeInHierarchy && !g.isAsset) return false;
			foreach (var c in g.components) if (!c.destroyed && c is T t) { l.Add(t); if (first) return true; }
			foreach (var k in g._transform.kids.ToArray()) if (Collect(k.go, inactive, l, first)) return true;
			return false;
		}

		public static GameObject Find(string name)
		{
			foreach (var g in EngineHost.Live())
			{
				if (!g.activeInHierarchy) continue;
				if (name.IndexOf('/') < 0) { if (g.name == name) return g; continue; }
				var path = name.TrimStart('/');
				int i = path.IndexOf('/');
				if (g._transform.par is null && g.name == path.Substring(0, i)) { var t = g._transform.Find(path.Substring(i + 1)); if (t != null && t.go.activeInHierarchy) return t.go; }
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
		public static GameObject FindGameObjectWithTag(string tag) { var a = FindGameObjectsWithTag(tag); return a.Length > 0 ? a[0] : null; }
		/// <summary>
		/// A tag that is not defined gives an empty array here, whereas Unity throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) => EngineHost.Live().FindAll(g => g.activeInHierarchy && g.tag == tag).ToArray();
	}
}
