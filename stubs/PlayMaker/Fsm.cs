// Stand-in for PlayMaker's Fsm, FsmState and FsmStateAction (plain state machine).
// Rule: entering a state runs its actions one after another - OnEnter, then OnUpdate each frame
// until the action calls Finish, then the next action. When all are finished the state gets the
// event "FINISHED". An event moves to the state its transition names, if the active state has one.
using System;
using System.Collections;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	[Serializable]
	public class FsmTransition
	{
		public string EventName;
		public string ToState;
	}

	[Serializable]
	public class FsmState
	{
		public string Name;
		public FsmTransition[] Transitions = new FsmTransition[0];
		public FsmStateAction[] Actions = new FsmStateAction[0];
	}

	[Serializable]
	public class Fsm
	{
		/// <summary>The state entered by Start; empty means the first state.</summary>
		public string StartState;
		public FsmState[] States = new FsmState[0];
		public FsmVariables Variables = new FsmVariables();

		[NonSerialized] public MonoBehaviour Owner;
		public string ActiveStateName { get { return ActiveState?.Name; } }

		FsmState ActiveState;
		bool Started;
		int _action;
		int _entries;

		public void Start()
		{
			if (Started) return;
			Started = true;
			SetState(string.IsNullOrEmpty(StartState) && States.Length > 0 ? States[0].Name : StartState);
		}

		/// <summary>Leaves the active state (OnExit of its running action) and enters the named one.</summary>
		public void SetState(string stateName)
		{
			Started = true;
			Stop();
			ActiveState = Array.Find(States, s => s.Name == stateName);
			_action = 0;
			if (ActiveState == null) return;
			foreach (var a in ActiveState.Actions) { a.Fsm = this; a.Entered = a.Finished = false; }
			Run();
		}

		public void Stop()
		{
			var s = ActiveState;
			ActiveState = null;
			_entries++;
			if (s != null && _action < s.Actions.Length && s.Actions[_action].Entered && !s.Actions[_action].Finished)
				s.Actions[_action].OnExit();
		}

		public void Event(string eventName)
		{
			var t = ActiveState == null ? null : Array.Find(ActiveState.Transitions, x => x.EventName == eventName);
			if (t != null) SetState(t.ToState);
		}

		public void Update()
		{
			if (ActiveState == null) return;
			var entries = _entries;
			if (_action < ActiveState.Actions.Length)
			{
				var a = ActiveState.Actions[_action];
				if (a.Entered && !a.Finished) a.OnUpdate();
			}
			if (entries == _entries) Run();
		}

		void Run()
		{
			var entries = _entries;
			var s = ActiveState;
			while (_action < s.Actions.Length)
			{
				var a = s.Actions[_action];
				if (!a.Entered)
				{
					a.Entered = true;
					a.OnEnter();
					if (entries != _entries) return;
				}
				if (!a.Finished) return;
				_action++;
			}
			if (_action++ == s.Actions.Length) Event("FINISHED");
		}

		/// <summary>A copy with its own actions and variables; action fields naming a variable share it.</summary>
		public Fsm Copy()
		{
			var f = (Fsm)MemberwiseClone();
			f.Owner = null; f.ActiveState = null; f.Started = false;
			f.Variables = Variables.Copy();
			f.States = Array.ConvertAll(States, s => new FsmState
			{
				Name = s.Name,
				Transitions = s.Transitions,
				Actions = Array.ConvertAll(Array.FindAll(s.Actions, a => a != null), a => a.CopyFor(f))
			});
			return f;
		}
	}

	[Serializable, JsonConverter(typeof(FsmActionConverter))]
	public class FsmStateAction
	{
		[NonSerialized] public Fsm Fsm;
		[NonSerialized] internal bool Entered;
		public bool Finished { get; internal set; }
		/// <summary>The GameObject of the PlayMakerFSM running this action.</summary>
		public GameObject Owner { get { return Fsm.Owner.gameObject; } }

		public virtual void Reset() { }
		public virtual void OnEnter() { }
		public virtual void OnUpdate() { }
		public virtual void OnExit() { }

		public void Finish() { Finished = true; }

		public Coroutine StartCoroutine(IEnumerator routine) { return Fsm.Owner.StartCoroutine(routine); }

		internal FsmStateAction CopyFor(Fsm fsm)
		{
			var copy = (FsmStateAction)MemberwiseClone();
			copy.Fsm = fsm;
			for (var t = GetType(); t != typeof(FsmStateAction); t = t.BaseType)
				foreach (var fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (fi.GetValue(this) is NamedVariable v)
						fi.SetValue(copy, v.UseVariable && !string.IsNullOrEmpty(v.Name) ? fsm.Variables.Find(v.Name, v.GetType()) : v.Clone());
			return copy;
		}
	}

	/// <summary>Reads an action from JSON naming its class in "$class"; Reset() gives the defaults first.</summary>
	public class FsmActionConverter : JsonConverter
	{
		public override bool CanWrite { get { return false; } }
		public override bool CanConvert(Type objectType) { return typeof(FsmStateAction).IsAssignableFrom(objectType); }
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { throw new NotSupportedException(); }

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (reader.TokenType == JsonToken.Null) return null;
			var jo = JObject.Load(reader);
			var name = (string)jo["$class"];
			var type = objectType;
			if (name != null)
				foreach (var asm in System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(FsmStateAction).Assembly).Assemblies)
					if ((type = asm.GetType(name) ?? asm.GetType("HutongGames.PlayMaker.Actions." + name)) != null) break;
			if (type == null) { Debug.LogError("Unknown FSM action class '" + name + "': the action is left out."); return null; }
			var action = (FsmStateAction)Activator.CreateInstance(type);
			action.Reset();
			jo.Remove("$class");
			var creation = serializer.ObjectCreationHandling;
			serializer.ObjectCreationHandling = ObjectCreationHandling.Replace; // a variable given in the file replaces the default
			try { serializer.Populate(jo.CreateReader(), action); }
			finally { serializer.ObjectCreationHandling = creation; }
			return action;
		}
	}
}
