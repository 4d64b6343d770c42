using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Start
{
	// The Pritavex game's scenes as the host knows them: the launch scene's roots, and the root
	// behaviours put in when each later scene loads (one line a scene). A scene's roots are the
	// children of its view file src/Pritavex/Resources/Scenes/<scene>.prefab.json; its "calls"
	// stand in for the events wired in the editor: from's event calls to's method (with "arg").
	public static class PritavexScenes
	{
		public static void Launch()
		{
			foreach (var s in new[] { "GameManager", "Title", "Empty", "OP_map", "OP_event", "OP_enemy", "OP_sound" }) EngineHost.OnSceneLoad(s, _ => Put(s));
			Put("Launch");
		}

		static void Put(string scene)
		{
			var view = Resources.Load<GameObject>("Scenes/" + scene);
			var roots = new Dictionary<string, GameObject>();
			foreach (Transform root in view.transform) (roots[root.name] = Object.Instantiate(root.gameObject)).name = root.name;
			Debug.Log("[scene] " + scene + ": " + string.Join(", ", roots.Keys));
			var file = EngineHost.DataFolders.Select(d => Path.Combine(d, "Scenes", scene + ".prefab.json")).First(File.Exists);
			foreach (var call in JObject.Parse(File.ReadAllText(file))["calls"] ?? new JArray())
			{
				var ev = Find(roots, (string)call["from"]).GetComponents<Component>().Select(c => c.GetType().GetProperty((string)call["event"])?.GetValue(c)).First(e => e != null);
				var arg = call["arg"];
				var to = Find(roots, (string)call["to"]).GetComponents<MonoBehaviour>()
					.Select(c => (c, m: c.GetType().GetMethods().FirstOrDefault(m => m.Name == (string)call["method"] && m.GetParameters().Length == (arg == null ? 0 : 1)))).First(x => x.m != null);
				var add = ev.GetType().GetMethod("AddListener");
				var type = add.GetParameters()[0].ParameterType;
				var ps = type.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
				var args = arg == null ? new Expression[0] : new Expression[] { Expression.Constant(arg.ToObject(to.m.GetParameters()[0].ParameterType)) };
				add.Invoke(ev, new object[] { Expression.Lambda(type, Expression.Call(Expression.Constant(to.c), to.m, args), ps).Compile() });
			}
		}

		static GameObject Find(Dictionary<string, GameObject> roots, string path)
		{
			int i = path.IndexOf('/');
			var root = roots[i < 0 ? path : path.Substring(0, i)];
			return i < 0 ? root : root.transform.Find(path.Substring(i + 1)).gameObject;
		}
	}
}
