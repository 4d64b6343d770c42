// Stand-in for PlayMaker's FSM variables (FsmFloat, FsmString, ...), FsmVariables and action attributes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	/// <summary>A value an action field holds itself, or (UseVariable with a Name) the FSM variable of that name.
	/// UseVariable without a Name is "None": IsNone.</summary>
	[Serializable]
	public abstract class NamedVariable
	{
		public string Name;
		public bool UseVariable;
		public bool IsNone { get { return UseVariable && string.IsNullOrEmpty(Name); } }
		public NamedVariable Clone() { return (NamedVariable)MemberwiseClone(); }
	}

	[Serializable]
	public abstract class NamedVariable<T> : NamedVariable
	{
		public T Value;
	}

	[Serializable] public class FsmFloat : NamedVariable<float> { public static implicit operator FsmFloat(float v) { return new FsmFloat { Value = v }; } }
	[Serializable] public class FsmString : NamedVariable<string> { public static implicit operator FsmString(string v) { return new FsmString { Value = v }; } }
	[Serializable] public class FsmVector3 : NamedVariable<Vector3> { public static implicit operator FsmVector3(Vector3 v) { return new FsmVector3 { Value = v }; } }
	[Serializable] public class FsmGameObject : NamedVariable<GameObject> { }
	[Serializable] public class FsmObject : NamedVariable<UnityEngine.Object> { }

	/// <summary>An FSM's named variables. Asking for a name it lacks adds a variable of that name.</summary>
	[Serializable]
	public class FsmVariables
	{
		public List<FsmFloat> floatVariables = new List<FsmFloat>();
		public List<FsmString> stringVariables = new List<FsmString>();
		public List<FsmVector3> vector3Variables = new List<FsmVector3>();
		public List<FsmGameObject> gameObjectVariables = new List<FsmGameObject>();
		public List<FsmObject> objectVariables = new List<FsmObject>();
		public List<FsmBool> boolVariables = new List<FsmBool>();

		public FsmObject GetFsmObject(string name) { return Get(objectVariables, name); }

		static T Get<T>(List<T> list, string name) where T : NamedVariable, new()
		{
			var v = list.Find(x => x.Name == name);
			if (v == null) list.Add(v = new T { Name = name, UseVariable = true });
			return v;
		}

		internal NamedVariable Find(string name, Type type)
		{
			if (type == typeof(FsmFloat)) return Get(floatVariables, name);
			if (type == typeof(FsmString)) return Get(stringVariables, name);
			if (type == typeof(FsmVector3)) return Get(vector3Variables, name);
			if (type == typeof(FsmGameObject)) return Get(gameObjectVariables, name);
			if (type == typeof(FsmBool)) return Get(boolVariables, name);
			return Get(objectVariables, name);
		}

		internal FsmVariables Copy()
		{
			return new FsmVariables
			{
				floatVariables = floatVariables.ConvertAll(v => (FsmFloat)v.Clone()),
				stringVariables = stringVariables.ConvertAll(v => (FsmString)v.Clone()),
				vector3Variables = vector3Variables.ConvertAll(v => (FsmVector3)v.Clone()),
				gameObjectVariables = gameObjectVariables.ConvertAll(v => (FsmGameObject)v.Clone()),
				objectVariables = objectVariables.ConvertAll(v => (FsmObject)v.Clone()),
				boolVariables = boolVariables.ConvertAll(v => (FsmBool)v.Clone()),
			};
		}
	}

	public enum UIHint { Variable }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActionCategoryAttribute : Attribute { public ActionCategoryAttribute(string category) { } }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RequiredFieldAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class ActionSectionAttribute : Attribute { public ActionSectionAttribute(string section) { } }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class UIHintAttribute : Attribute { public UIHintAttribute(UIHint hint) { } }
}

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>PlayMaker's tooltip. Declared beside the actions (which name it) rather than in HutongGames.PlayMaker,
	/// so that files importing both HutongGames.PlayMaker and UnityEngine still get UnityEngine's Tooltip.</summary>
	[AttributeUsage(AttributeTargets.All)]
	public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string text) { } }
}
