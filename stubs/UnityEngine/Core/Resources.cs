// Stand-in for UnityEngine's Resources and JsonUtility: assets are JSON files under EngineHost.DataFolders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path) => EngineHost.LoadAsset(path, typeof(Object));
		public static Object Load(string path, Type systemTypeInstance) => EngineHost.LoadAsset(path, systemTypeInstance);
		public static T Load<T>(string path) where T : Object => EngineHost.LoadAsset(path, typeof(T)) as T;
		public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
		/// <summary>
		/// The asset is loaded at once and isDone is already true on return, unlike Unity, where
		/// the request finishes on a later frame.
		/// </summary>
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			var r = new ResourceRequest { _asset = EngineHost.LoadAsset(path, type) };
			r.Finish();
			return r;
		}
		/// <summary>
		/// Only drops the object from the load cache in this stub, so the next Load reads the file
		/// again and returns a new object; Unity frees the asset's memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) => Assets.Forget(assetToUnload);
		/// <summary>
		/// Unloads nothing in this stub and returns an operation that is already done; Unity frees
		/// assets that nothing references.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Finish(); return op; }
	}

	/// <summary>Reads assets: "path.json" (a ScriptableObject/TextAsset naming its "$class", or plain text), "path.prefab.json" (a view), other files as TextAssets.</summary>
	internal static class Assets
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		internal static void Clear() => cache.Clear();
		internal static void Forget(Object o) { foreach (var k in cache.Where(kv => ReferenceEquals(kv.Value, o)).Select(kv => kv.Key).ToList()) cache.Remove(k); }

		internal static Object Load(string path, Type type)
		{
			type = type ?? typeof(Object);
			path = path.Replace('\\', '/').Trim('/');
			bool prefab = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
			string key = (prefab ? "prefab" : type.FullName) + ":" + path.ToLowerInvariant();
			if (!cache.TryGetValue(key, out var o) || o == null)
			{
				o = prefab ? Prefab(path) : Data(path, type);
				if (o == null && type == typeof(Object) && Locate(path, ".prefab.json") != null) o = Prefab(path);
				if (o != null) cache[key] = o;
			}
			if (!prefab || type == typeof(GameObject)) return type.IsInstanceOfType(o) ? o : null;
			var g = (GameObject)o;
			var c = g.GetComponent(type);
			// For a component type with no prefab file, this stub returns a component on a blank
			// placeholder object, whereas Unity's Resources.Load gives null for a missing asset.
			if (c is null && g.placeholder && !type.IsAbstract) { c = g.AddComponent(type); Serial.Placeholders(c); }
			return c;
		}

		static string Last(string path) => path.Substring(path.LastIndexOf('/') + 1);

		static string Locate(string path, string ext)
		{
			foreach (var root in EngineHost.DataFolders)
			{
				var f = Path.Combine(root, path + ext);
				if (File.Exists(f)) return f;
				var dir = root;
				var parts = (path + ext).Split('/');
				for (int i = 0; i < parts.Length && dir != null; i++)
				{
					if (!Directory.Exists(dir)) { dir = null; break; }
					dir = Directory.GetFileSystemEntries(dir).FirstOrDefault(e => string.Equals(Path.GetFileName(e), parts[i], StringComparison.OrdinalIgnoreCase));
				}
				if (dir != null && File.Exists(dir)) return dir;
			}
			return null;
		}

		internal static Type ResolveType(string name)
		{
			if (types.TryGetValue(name, out var t)) return t;
			for (int pass = 0; pass < 2 && t == null; pass++)
			{
				if (pass == 1) try { Assembly.Load("Game"); } catch (Exception) { }
				foreach (var a in System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(Assets).Assembly).Assemblies) if ((t = a.GetType(name)) != null) break;
			}
			if (t == null) Debug.LogError("Unknown class '" + name + "' in an asset file.");
			return types[name] = t;
		}

		static Object Data(string path, Type type)
		{
			var file = Locate(path, ".json");
			if (file != null)
			{
				var text = File.ReadAllText(file);
				JObject jo = null;
				try { if (text.TrimStart().StartsWith("{")) jo = JObject.Parse(text); } catch (JsonException) { }
				var cls = (string)jo?["$class"];
				var t = cls != null ? ResolveType(cls) : null;
				if (t != null && typeof(TextAsset).IsAssignableFrom(t)) return new TextAsset((string)jo["text"] ?? "") { name = Last(path) };
				if (cls == null && type.IsAssignableFrom(typeof(TextAsset))) return new TextAsset(text) { name = Last(path) };
				if (cls == null && typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract && jo != null) t = type;
				if (t != null && typeof(ScriptableObject).IsAssignableFrom(t))
				{
					var so = (ScriptableObject)Activator.CreateInstance(t, true);
					so.name = Last(path);
					JsonUtility.Populate(jo, so);
					Serial.FillDefaults(so, 0);
					Serial.AfterLoad(so);
					EngineHost.Call(so, "Awake");
					EngineHost.Call(so, "OnEnable");
					return so;
				}
				if (t != null && typeof(Object).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject) && !t.IsAbstract)
				{ var a = (Object)Activator.CreateInstance(t, true); a.name = Last(path); JsonUtility.Populate(jo, a); return a; }
				return null;
			}
			var dir = Path.GetDirectoryName(path.Replace('/', Path.DirectorySeparatorChar));
			foreach (var root in EngineHost.DataFolders)
			{
				var d = Path.Combine(root, dir ?? "");
				if (!Directory.Exists(d)) continue;
				var raw = Directory.GetFiles(d).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), Last(path), StringComparison.OrdinalIgnoreCase) && !f.EndsWith(".meta") && !f.EndsWith(".json"));
				if (raw != null) return new TextAsset(File.ReadAllText(raw)) { name = Last(path) };
			}
			return null;
		}

		static GameObject Prefab(string path)
		{
			var file = Locate(path, ".prefab.json");
			EngineHost.assetMode++;
			try
			{
				if (file == null) return new GameObject(Last(path)) { placeholder = true };
				var fill = new List<(Component, JObject)>();
				var g = View(JObject.Parse(File.ReadAllText(file)), fill, Last(path));
				var outer = JsonUtility.viewRoot; // a view that names another view reads on in its own after that one
				JsonUtility.viewRoot = g.transform;
				try { foreach (var (c, j) in fill) JsonUtility.Populate(j, c); }
				finally { JsonUtility.viewRoot = outer; }
				foreach (var (c, j) in fill) { Serial.FillDefaults(c, 0); c.setNull = j.Properties().Where(p => p.Value.Type == JTokenType.Null).Select(p => p.Name).ToList(); Serial.Placeholders(c); Serial.AfterLoad(c); }
				return g;
			}
			finally { EngineHost.assetMode--; }
		}

		static GameObject View(JObject jo, List<(Component, JObject)> fill, string name)
		{
			var g = new GameObject((string)jo["name"] ?? name);
			if (jo["tag"] != null) g.tag = (string)jo["tag"];
			if (jo["layer"] != null) g.layer = (int)jo["layer"];
			if (jo["active"] != null && !(bool)jo["active"]) g.SetActive(false);
			if (jo["position"] is JArray pos) g.transform.localPosition = new Vector3((float)pos[0], (float)pos[1], (float)pos[2]);
			if (jo["components"] is JArray comps)
				foreach (var cj in comps.OfType<JObject>())
				{
					var t = ResolveType((string)cj["$class"] ?? "");
					if (t == null || !typeof(Component).IsAssignableFrom(t)) continue;
					var c = g.components.FirstOrDefault(x => x.GetType() == t && !fill.Any(p => ReferenceEquals(p.Item1, x))) ?? g.AddComponent(t);
					fill.Add((c, cj));
				}
			if (jo["children"] is JArray kids)
				foreach (var kj in kids.OfType<JObject>()) View(kj, fill, "GameObject").transform.SetParent(g.transform, false);
			return g;
		}
	}

	public static class JsonUtility
	{
		sealed class Resolver : DefaultContractResolver
		{
			public Resolver() { IgnoreSerializableInterface = true; }
			protected override List<MemberInfo> GetSerializableMembers(Type t) => Serial.Fields(t).Cast<MemberInfo>().ToList();
			protected override JsonProperty CreateProperty(MemberInfo m, MemberSerialization ms)
			{
				var p = base.CreateProperty(m, ms);
				p.Readable = p.Writable = true; p.Ignored = false;
				return p;
			}
			protected override JsonContract CreateContract(Type t)
			{
				var c = base.CreateContract(t);
				if (typeof(Object).IsAssignableFrom(t)) c.Converter = new ObjectRef();
				else if (c is JsonObjectContract oc && !t.IsValueType && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
				{ oc.DefaultCreator = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); oc.DefaultCreatorNonPublic = false; }
				return c;
			}
		}

		[ThreadStatic] internal static Transform viewRoot;

		/// <summary>A reference to an engine object: read from a resource path string ("./a/b": an object inside the same view), written as its instance id.</summary>
		sealed class ObjectRef : JsonConverter
		{
			public override bool CanConvert(Type t) => typeof(Object).IsAssignableFrom(t);
			public override object ReadJson(JsonReader r, Type t, object existing, JsonSerializer s)
			{
				var tok = JToken.Load(r);
				if (tok.Type != JTokenType.String) return null;
				var path = (string)tok;
				if (!path.StartsWith(".") || viewRoot is null) return EngineHost.LoadAsset(path, t);
				var x = path.Length > 2 ? viewRoot.Find(path.Substring(2)) : viewRoot;
				return x is null ? null : t == typeof(GameObject) ? x.go : t.IsInstanceOfType(x) ? x : (object)x.go.GetComponent(t);
			}
			public override void WriteJson(JsonWriter w, object v, JsonSerializer s)
			{
				w.WriteStartObject(); w.WritePropertyName("instanceID"); w.WriteValue(v is Object o && o ? o.GetInstanceID() : 0); w.WriteEndObject();
			}
		}

		static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
		{
			ContractResolver = new Resolver(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			MissingMemberHandling = MissingMemberHandling.Ignore,
		});

		internal static void Populate(JObject jo, object target) { using (var r = jo.CreateReader()) serializer.Populate(r, target); }

		public static string ToJson(object obj)
		{
			if (obj == null) return "";
			Serial.BeforeSave(obj);
			if (!(obj is Object)) return JToken.FromObject(obj, serializer).ToString(Formatting.None);
			var jo = new JObject();
			foreach (var p in ((JsonObjectContract)serializer.ContractResolver.ResolveContract(obj.GetType())).Properties)
			{
				var v = p.ValueProvider.GetValue(obj);
				jo[p.PropertyName] = v == null ? JValue.CreateNull() : JToken.FromObject(v, serializer);
			}
			return jo.ToString(Formatting.None);
		}

		public static T FromJson<T>(string json)
		{
			if (string.IsNullOrEmpty(json)) return default;
			if (typeof(Object).IsAssignableFrom(typeof(T))) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + typeof(T).Name + ".'");
			object o;
			try { o = Activator.CreateInstance(typeof(T), true); }
			catch (MissingMethodException) { o = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(T)); }
			using (var r = new JsonTextReader(new StringReader(json))) serializer.Populate(r, o);
			Serial.FillDefaults(o, 0);
			Serial.AfterLoad(o);
			return (T)o;
		}
	}
}
