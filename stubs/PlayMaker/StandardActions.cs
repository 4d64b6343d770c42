// Stand-in for the part of PlayMaker's own action library that the event templates use (GetOwner,
// CallStaticMethod, CallMethod, GetButton, BoolTest, NextFrameEvent, Wait) and its FsmVar, FsmBool and FsmEvent.
using System;
using System.Reflection;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	[Serializable] public class FsmBool : NamedVariable<bool> { }

	/// <summary>An event an action sends; an empty one sends nothing.</summary>
	[Serializable]
	public class FsmEvent
	{
		public string Name;
	}

	public enum VariableType { Float, Int, Bool, GameObject, String, Object }

	/// <summary>A typed value for a method call: the FSM variable named, or the value given.</summary>
	[Serializable]
	public class FsmVar
	{
		public string variableName;
		public VariableType type;
		public float floatValue;
		public int intValue;
		public bool boolValue;
		public string stringValue;

		internal NamedVariable Variable(Fsm fsm)
		{
			switch (type)
			{
				case VariableType.Float: return fsm.Variables.Find(variableName, typeof(FsmFloat));
				case VariableType.Bool: return fsm.Variables.Find(variableName, typeof(FsmBool));
				case VariableType.GameObject: return fsm.Variables.Find(variableName, typeof(FsmGameObject));
				case VariableType.String: return fsm.Variables.Find(variableName, typeof(FsmString));
				default: return fsm.Variables.Find(variableName, typeof(FsmObject));
			}
		}

		public object GetValue(Fsm fsm)
		{
			if (!string.IsNullOrEmpty(variableName))
				return Variable(fsm).GetType().GetField("Value").GetValue(Variable(fsm));
			switch (type)
			{
				case VariableType.Float: return floatValue;
				case VariableType.Int: return intValue;
				case VariableType.Bool: return boolValue;
				case VariableType.String: return stringValue;
				default: return null;
			}
		}

		public void SetValue(Fsm fsm, object value)
		{
			if (string.IsNullOrEmpty(variableName)) return;
			var v = Variable(fsm);
			v.GetType().GetField("Value").SetValue(v, value);
		}
	}
}

namespace HutongGames.PlayMaker.Actions
{
	public class GetOwner : FsmStateAction
	{
		public FsmGameObject storeGameObject;

		public override void OnEnter()
		{
			storeGameObject.Value = Owner;
			Finish();
		}
	}

	/// <summary>Calls a public static method (or property getter) of the named class with the given parameters.</summary>
	public class CallStaticMethod : FsmStateAction
	{
		public FsmString className;
		public FsmString methodName;
		public FsmVar[] parameters = new FsmVar[0];
		public FsmVar storeReturn;

		public override void OnEnter()
		{
			Type type = null;
			foreach (var asm in System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(Fsm).Assembly).Assemblies)
				if ((type = asm.GetType(className.Value)) != null) break;
			var args = Array.ConvertAll(parameters, p => p.GetValue(Fsm));
			var method = Array.Find(type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy),
				m => m.Name == methodName.Value && m.GetParameters().Length == args.Length);
			var result = method.Invoke(null, args);
			if (storeReturn != null) storeReturn.SetValue(Fsm, result);
			Finish();
		}
	}

	/// <summary>Calls a public method (or property getter) of an object held in an FSM variable; storeResult keeps what it returns.</summary>
	public class CallMethod : FsmStateAction
	{
		public FsmObject behaviour;
		public FsmString methodName;
		public FsmVar[] parameters = new FsmVar[0];
		public FsmVar storeResult;

		public override void OnEnter()
		{
			var target = behaviour.Value;
			var args = Array.ConvertAll(parameters, p => p.GetValue(Fsm));
			var method = Array.Find(target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance),
				m => m.Name == methodName.Value && m.GetParameters().Length == args.Length);
			var result = method.Invoke(target, args);
			if (storeResult != null) storeResult.SetValue(Fsm, result);
			Finish();
		}
	}

	/// <summary>Stores whether the named button is held, once or every frame.</summary>
	public class GetButton : FsmStateAction
	{
		public FsmString buttonName;
		public FsmBool storeResult;
		public bool everyFrame;

		public override void OnEnter()
		{
			storeResult.Value = Input.GetButton(buttonName.Value);
			if (!everyFrame) Finish();
		}

		public override void OnUpdate() { storeResult.Value = Input.GetButton(buttonName.Value); }
	}

	/// <summary>Sends isTrue or isFalse after the bool's value.</summary>
	public class BoolTest : FsmStateAction
	{
		public FsmBool boolVariable;
		public FsmEvent isTrue;
		public FsmEvent isFalse;

		public override void OnEnter()
		{
			Finish();
			var e = boolVariable.Value ? isTrue : isFalse;
			if (e != null && !string.IsNullOrEmpty(e.Name)) Fsm.Event(e.Name);
		}
	}

	/// <summary>Sends its event on the next frame.</summary>
	public class NextFrameEvent : FsmStateAction
	{
		public FsmEvent sendEvent;

		public override void OnUpdate()
		{
			Finish();
			Fsm.Event(sendEvent.Name);
		}
	}

	/// <summary>Finishes (and sends its event) once the time has passed, in game or real time.</summary>
	public class Wait : FsmStateAction
	{
		public FsmFloat time;
		public FsmEvent finishEvent;
		public bool realTime;
		float _start;

		public override void OnEnter() { _start = realTime ? Time.realtimeSinceStartup : Time.time; }

		public override void OnUpdate()
		{
			if ((realTime ? Time.realtimeSinceStartup : Time.time) - _start < time.Value) return;
			Finish();
			if (finishEvent != null && !string.IsNullOrEmpty(finishEvent.Name)) Fsm.Event(finishEvent.Name);
		}
	}
}
