// Stand-in for PlayMaker's built-in Send Message action (and its FunctionCall): calls the named method on every
// behaviour of the FSM's own GameObject that has one taking the call's parameter (none, or an int), then finishes.
using System;
using System.Reflection;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	[Serializable]
	public class FunctionCall
	{
		public string FunctionName = "";
		/// <summary>"None" or "int".</summary>
		public string ParameterType = "None";
		public int IntParameter;
	}
}

namespace HutongGames.PlayMaker.Actions
{
	public class SendMessage : FsmStateAction
	{
		public FunctionCall functionCall = new FunctionCall();

		public override void OnEnter()
		{
			var args = functionCall.ParameterType == "int" ? new object[] { functionCall.IntParameter } : new object[0];
			var types = Array.ConvertAll(args, a => a.GetType());
			foreach (var mb in Fsm.Owner.GetComponents<MonoBehaviour>())
			{
				var m = mb.GetType().GetMethod(functionCall.FunctionName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, types, null);
				if (m != null) m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			Finish();
		}
	}
}
