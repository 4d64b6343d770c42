// Stand-in for Unity's serializer: which fields serialize, their default values, placeholders, and Instantiate's copy.
#pragma warning disable SYSLIB0050 // Unity's rules are [Serializable]/[NonSerialized], read through these flags
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	internal static class Serial
	{
		static readonly Assembly stubs = typeof(Object).Assembly;
		const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

		/// <summary>The fields Unity serializes on a type (public or [SerializeField], not static/readonly/[NonSerialized], of a serializable type).</summary>
		internal static List<FieldInfo> Fields(Type type)
		{
			if (fieldCache.TryGetValue(type, out var l)) return l;
			l = new List<FieldInfo>();
			var names = new HashSet<string>();
			for (var t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
				foreach (var f in t.GetFields(Inst))
					if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false) || t.Assembly == stubs && !typeof(Object).IsAssignableFrom(t))
						&& Serializable(f.FieldType, 0) && names.Add(f.Name)) l.Add(f);
			return fieldCache[type] = l;
		}

		internal static bool Serializable(Type t, int depth)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (depth == 0 && t.IsArray && t.GetArrayRank() == 1) return Serializable(t.GetElementType(), 1);
			if (depth == 0 && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0], 1);
			if (t.IsInterface || t.IsAbstract || t.IsPointer || typeof(Delegate).IsAssignableFrom(t) || t.IsArray || t.IsGenericType && t.Namespace == "System.Collections.Generic") return false;
			if (t.Assembly == stubs) return true;
			return t.IsSerializable && t.Namespace?.StartsWith("System") != true;
		}

		static bool Plain(Type t) => t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !t.IsArray;

		static object New(Type t)
		{
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
		}

		/// <summary>As Unity's deserialization leaves them: lists/arrays empty, serializable plain classes created, strings empty.</summary>
		internal static void FillDefaults(object o, int depth)
		{
			if (o == null || depth > 7) return;
			foreach (var f in Fields(o.GetType()))
			{
				var t = f.FieldType;
				var v = f.GetValue(o);
				if (v == null)
				{
					if (t == typeof(string)) v = "";
					else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
					else if (Plain(t)) v = New(t);
					else continue;
					f.SetValue(o, v);
				}
				if (v is IList l) { foreach (var x in l) if (x != null && Plain(x.GetType()) && x.GetType().Assembly != stubs) FillDefaults(x, depth + 1); }
				else if (Plain(t) && t.Assembly != stubs) FillDefaults(v, depth + 1);
				else if (t.IsValueType && !t.IsPrimitive && !t.IsEnum && t.Assembly != stubs && depth < 7) { FillDefaults(v, depth + 1); f.SetValue(o, v); }
			}
		}

		/// <summary>Fields of GameObject or component type that nothing set get a blank child placeholder (one level deep);
		/// a live component's field of a project type that has exactly one live instance (a manager) gets that instance.
		/// A field that a view sets to null on purpose (`"field": null`) stays null.</summary>
		internal static void Placeholders(Component c)
		{
			// Unity leaves an unassigned object reference null, so code that checks such a field
			// for null sees a live object in this stub where Unity would find nothing.
			if (c is Transform || c.GetType().Assembly == stubs) return;
			foreach (var f in Fields(c.GetType()))
			{
				var t = f.FieldType;
				if (!(t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)) || t.IsAbstract || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) continue;
				if (!(f.GetValue(c) is null) || (c.setNull != null && c.setNull.Contains(f.Name))) continue;
				if (!c.go.isAsset && t.Assembly != stubs && t != typeof(GameObject))
				{
					var one = EngineHost.FindAll(t, true);
					if (one.Count == 1) { f.SetValue(c, one[0]); continue; }
				}
				GameObject g;
				if (c.go.isAsset) { EngineHost.assetMode++; try { g = new GameObject(f.Name); } finally { EngineHost.assetMode--; } }
				else g = new GameObject(f.Name);
				g.placeholder = true;
				g.transform.SetParent(c.transform, false);
				f.SetValue(c, t == typeof(GameObject) ? g : typeof(Transform).IsAssignableFrom(t) ? g.transform : (object)g.AddComponent(t));
			}
		}

		internal static void AfterLoad(object o) => Callbacks(o, true, 0);
		internal static void BeforeSave(object o) => Callbacks(o, false, 0);

		/// <summary>ISerializationCallbackReceiver on the object and every serializable object nested in its fields.</summary>
		static void Callbacks(object o, bool after, int depth)
		{
			if (depth > 10) return;
			if (!after && o is ISerializationCallbackReceiver b) try { b.OnBeforeSerialize(); } catch (Exception e) { Debug.LogException(e); }
			foreach (var f in Fields(o.GetType()))
			{
				if (f.DeclaringType.Assembly == stubs) continue;
				var v = f.GetValue(o);
				if (v is IList l) { for (int i = 0; i < l.Count; i++) { var x = l[i]; if (Nested(x)) { Callbacks(x, after, depth + 1); if (x.GetType().IsValueType) l[i] = x; } } }
				else if (Nested(v)) { Callbacks(v, after, depth + 1); if (f.FieldType.IsValueType) f.SetValue(o, v); }
			}
			if (after && o is ISerializationCallbackReceiver a) try { a.OnAfterDeserialize(); } catch (Exception e) { Debug.LogException(e); }
		}
		static bool Nested(object x) => x != null && !(x is Object) && !(x is string) && !(x is IList) && x.GetType().Assembly != stubs && !x.GetType().IsPrimitive && !x.GetType().IsEnum;

		/// <summary>Copies the serialized state of one object onto another, remapping references found in the map.</summary>
		internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			for (var t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				if (t.Assembly == stubs)
					foreach (var f in t.GetFields(Inst))
					{
						var ft = f.FieldType;
						bool list = ft.IsArray || ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>);
						if (!f.IsInitOnly || ft.IsValueType || list) f.SetValue(dst, list ? Copy(f.GetValue(src), map, 1) : Remap(f.GetValue(src), map));
					}
			foreach (var f in Fields(src.GetType())) if (f.DeclaringType.Assembly != stubs) f.SetValue(dst, Copy(f.GetValue(src), map, 0));
		}

		static object Remap(object v, Dictionary<Object, Object> map) => v is Object o && map != null && map.TryGetValue(o, out var r) ? r : v;

		static object Copy(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null || v is Object || v is string) return Remap(v, map);
			var t = v.GetType();
			if (t.IsPrimitive || t.IsEnum) return v;
			if (depth > 10) return null;
			if (v is Array a)
			{
				var n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
				return n;
			}
			if (v is IList l && t.IsGenericType)
			{
				var n = (IList)Activator.CreateInstance(t);
				foreach (var x in l) n.Add(Copy(x, map, depth + 1));
				return n;
			}
			if (v is UnityEventBase ev)
			{
				var ne = (UnityEventBase)New(t);
				foreach (var pc in ev.m_PersistentCalls.m_Calls)
					ne.m_PersistentCalls.m_Calls.Add(new PersistentCall { m_Target = (Object)Remap(pc.m_Target, map), m_TargetAssemblyTypeName = pc.m_TargetAssemblyTypeName, m_MethodName = pc.m_MethodName, m_Mode = pc.m_Mode,
						m_Arguments = new ArgumentCache { m_ObjectArgument = (Object)Remap(pc.m_Arguments.m_ObjectArgument, map), m_ObjectArgumentAssemblyTypeName = pc.m_Arguments.m_ObjectArgumentAssemblyTypeName, m_IntArgument = pc.m_Arguments.m_IntArgument,
							m_FloatArgument = pc.m_Arguments.m_FloatArgument, m_StringArgument = pc.m_Arguments.m_StringArgument, m_BoolArgument = pc.m_Arguments.m_BoolArgument } });
				return ne;
			}
			if (t.Assembly == stubs)
				return t.IsValueType ? v : typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
			if (!Serializable(t, 1)) return t.IsValueType ? v : null;
			var c = t.IsValueType ? v : New(t);
			foreach (var f in Fields(t)) f.SetValue(c, Copy(f.GetValue(v), map, depth + 1));
			return c;
		}
	}

	public static partial class EngineHost
	{
		/// <summary>Instantiate: clones a GameObject tree (or a component's tree, a ScriptableObject, another asset).</summary>
		internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
		{
			if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
			var srcGo = original as GameObject ?? (original as Component)?.go;
			if (srcGo == null)
			{
				Serial.BeforeSave(original);
				Object o;
				if (original is ScriptableObject)
				{
					o = (Object)Activator.CreateInstance(original.GetType(), true);
					Serial.CopyFields(original, o, null);
				}
				else { o = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null); o.NewId(); }
				o.name = original.name + "(Clone)";
				Serial.AfterLoad(o);
				if (o is ScriptableObject) { Call(o, "Awake"); Call(o, "OnEnable"); }
				return o;
			}
			var map = new Dictionary<Object, Object>();
			var pairs = new List<(Component, Component)>();
			GameObject root;
			assetMode++;
			try { root = CloneTree(srcGo, map, pairs); }
			finally { assetMode--; }
			root.name = srcGo.name + "(Clone)";
			foreach (var (s, d) in pairs) { Serial.BeforeSave(s); Serial.CopyFields(s, d, map); Serial.AfterLoad(d); }
			var t = root.transform;
			if (!(parent is null))
			{
				t.par = parent; parent.kids.Add(t);
				if (worldStays && position == null) { t.position = srcGo.transform.position; t.rotation = srcGo.transform.rotation; }
			}
			if (position != null) { t.position = position.Value; t.rotation = rotation.Value; }
			MakeLive(root, true);
			foreach (var (_, d) in pairs) Added(d);
			return original is Component oc ? map[oc] : root;
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
		{
			var g = new GameObject(src.name) { tag = src.tag, layer = src.layer, isStatic = src.isStatic, hideFlags = src.hideFlags, placeholder = src.placeholder };
			if (!src.activeSelf) g.SetActive(false);
			map[src] = g;
			map[src.transform] = g.transform;
			g.transform.CopyFrom(src.transform);
			foreach (var c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var d = (Component)Activator.CreateInstance(c.GetType(), true);
				d.go = g;
				d.setNull = c.setNull;
				if (c is Behaviour b) ((Behaviour)d)._enabled = b._enabled;
				g.components.Add(d);
				map[c] = d;
				pairs.Add((c, d));
			}
			foreach (var k in src.transform.kids)
			{
				var kg = CloneTree(k.go, map, pairs);
				kg.transform.par = g.transform;
				g.transform.kids.Add(kg.transform);
			}
			return g;
		}

		static void MakeLive(GameObject g, bool top)
		{
			g.isAsset = false;
			live.Add(g);
			if (top) g.sceneHandle = SceneManager.TargetHandle();
			foreach (var k in g.transform.kids) MakeLive(k.go, false);
		}

		internal static void PutRoots(Scene s)
		{
			if (!sceneRoots.TryGetValue(s.name, out var put)) return;
			var list = building = new List<Component>();
			try { put(s); }
			catch (Exception e) { Debug.LogException(e); }
			finally { building = null; }
			foreach (var c in list) if (!c.destroyed) { Serial.Placeholders(c); Serial.AfterLoad(c); }
			foreach (var c in list) if (c is MonoBehaviour mb) Activate(mb);
		}
	}
}
