// Stand-in for UnityEngine's Material and Shader (plain: keeps the properties set on it; draws nothing).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		static readonly Dictionary<string, object> globals = new Dictionary<string, object>();

		public static Shader Find(string name) => new Shader { name = name };

		// Stable id per property name, handed out in order of first use.
		public static int PropertyToID(string name)
		{
			if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
			return id;
		}

		public static void SetGlobalFloat(string name, float value) => globals[name] = value;
		public static void WarmupAllShaders() { }
	}

	public class ShaderVariantCollection : Object
	{
		public void WarmUp() { }
	}

	public class Material : Object
	{
		Dictionary<string, object> _props = new Dictionary<string, object>();
		int _owner;

		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		// A material asset read from data (its JSON names the class): no shader, its name from the file.
		Material() : this((Shader)null) { }
		// A copy of the source's shader and properties (a blank material when the source is missing art).
		public Material(Material source)
		{
			if (source is null) return;
			shader = source.shader;
			name = source.name;
			foreach (var kv in source.props) props[kv.Key] = kv.Value;
		}

		// Instantiate copies the object as is; the copy takes its own table on first use.
		Dictionary<string, object> props
		{
			get
			{
				if (_owner != GetInstanceID()) { _props = new Dictionary<string, object>(_props); _owner = GetInstanceID(); }
				return _props;
			}
		}

		Shader shader;
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Vector2 mainTextureOffset { get => Get<Vector2>("_MainTex_ST.offset"); set => SetTextureOffset("_MainTex", value); }

		T Get<T>(string key) => props.TryGetValue(key, out var v) && v is T t ? t : default;

		// A property counts as present once a value for it is held (set here or copied from a source).
		public bool HasProperty(string name) => props.ContainsKey(name);
		public void SetFloat(string name, float value) => props[name] = value;
		public float GetFloat(string name) => props.TryGetValue(name, out var v) && v is int i ? i : Get<float>(name);
		public void SetInt(string name, int value) => props[name] = (float)value;
		public void SetColor(string name, Color value) => props[name] = value;
		public Color GetColor(string name) => Get<Color>(name);
		public void SetVector(string name, Vector4 value) => props[name] = value;
		public Vector4 GetVector(string name) => Get<Vector4>(name);
		public void SetTexture(string name, Texture value) => props[name] = value;
		public Texture GetTexture(string name) => Get<Texture>(name);
		public void SetTextureOffset(string name, Vector2 value) => props[name + "_ST.offset"] = value;
	}
}
