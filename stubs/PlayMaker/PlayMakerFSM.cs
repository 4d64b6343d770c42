// Stand-in for PlayMaker's PlayMakerFSM component and FsmTemplate asset (plain state machine, see Fsm.cs).
using HutongGames.PlayMaker;
using UnityEngine;

/// <summary>A ScriptableObject holding an Fsm; each PlayMakerFSM that takes it runs its own copy.</summary>
public class FsmTemplate : ScriptableObject
{
	public Fsm fsm = new Fsm();
}

/// <summary>Runs an Fsm on a GameObject: starts it in Start, steps it each Update while enabled.</summary>
public class PlayMakerFSM : MonoBehaviour
{
	[SerializeField] private Fsm fsm = new Fsm();
	[SerializeField] private FsmTemplate fsmTemplate; // a view may name a template (EventScript/...) instead of its own Fsm

	public Fsm Fsm { get { return fsm; } }
	public FsmVariables FsmVariables { get { return fsm.Variables; } }
	public FsmState[] FsmStates { get { return fsm.States; } }
	public string ActiveStateName { get { return fsm.ActiveStateName; } }

	/// <summary>Takes a fresh copy of the template's Fsm (not started); null gives an empty Fsm.</summary>
	public void SetFsmTemplate(FsmTemplate template)
	{
		fsm.Stop();
		fsmTemplate = template;
		fsm = template != null && template.fsm != null ? template.fsm.Copy() : new Fsm();
		fsm.Owner = this;
	}

	public void SendEvent(string eventName) { Own().Event(eventName); }

	public void SetState(string stateName) { Own().SetState(stateName); }

	Fsm Own() { fsm.Owner = this; return fsm; }

	void Awake() { if (fsmTemplate != null && fsm.Owner != this) SetFsmTemplate(fsmTemplate); else if (fsm.Owner != this) fsm = fsm.Copy(); } // an instantiated copy of this component runs its own Fsm

	void Start() { Own().Start(); }

	void Update() { Own().Update(); }
}

/// <summary>PlayMaker's on-screen state labels; draws nothing here.</summary>
public class PlayMakerGUI : MonoBehaviour { }
