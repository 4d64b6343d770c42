// Stand-in for UnityEngine's Animator and its state types (plain: no animation runs; parameters are kept, a started state counts as finished at once).
// A controller is an asset (field "controller": its path) listing states {"trigger","clip","behaviours":[class names]}: when the code
// sets a state's trigger, the animator enters it and runs its StateMachineBehaviours' OnStateEnter at once (the state's blank clip,
// which carries no events, is the next clip meanwhile); the state then counts as finished, so no update or exit follows.
// A state may list its clip's animation events {"events":[function names]}: when that state is played (by its trigger, or
// by its clip's name through Play/CrossFade), its clip has run to its end by the next animation pass, which calls each
// function on the animator's object, as Unity's animation events do.
// A state may instead be entered when an integer parameter takes its value {"parameter","value","clip","shows":[{"path",
// "active"}]}: the animator is in it at once (its name is the clip's) and the clip sets the named children active or not.
// Root motion: the controller lists the locomotion's speed per driving parameter {"parameter","speed","turn"} (units a
// second, or degrees a second for a turn, at the value 1). Each frame after Update an animator with applyRootMotion, or
// with OnAnimatorMove on its object, takes the motion of its parameters' values; OnAnimatorMove then gets the call and
// reads deltaPosition/deltaRotation, else the motion moves the animator's object.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }
	public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }
	public enum HumanBodyBones { LeftToes = 19, RightToes = 20 }

	public class RuntimeAnimatorController : Object
	{
		[Serializable] public class State { public string trigger = "", clip = ""; public string[] behaviours = new string[0], events = new string[0]; public string parameter = ""; public int value; public Shown[] shows = new Shown[0]; }
		[Serializable] public class Shown { public string path = ""; public bool active; }
		[Serializable] public class Motion { public string parameter = ""; public float speed; public bool turn; }
		public State[] states = new State[0];
		public Motion[] rootMotion = new Motion[0];
	}

	public class AnimationEvent
	{
		public string functionName { get; set; } = "";
		public float time { get; set; }
	}

	public class AnimationClip : Object
	{
		public float length => 0f;
		public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
		public void SampleAnimation(GameObject go, float time) { }
	}

	public class AnimatorControllerParameter
	{
		public string name { get; set; }
	}

	// The state is finished (normalizedTime 1). A null state name stands for the unknown state the
	// controller's graph has moved on to: every name counts as reached.
	public struct AnimatorStateInfo
	{
		readonly string state;
		internal AnimatorStateInfo(string state) { this.state = state; }
		public float normalizedTime => 1f;
		public bool IsName(string name) => state == null || state == name;
	}

	public struct AnimatorClipInfo
	{
		internal AnimatorClipInfo(AnimationClip clip) { this.clip = clip; }
		public AnimationClip clip { get; }
	}

	public struct AnimatorTransitionInfo
	{
		public float normalizedTime => 1f;
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();
		readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
		readonly Dictionary<RuntimeAnimatorController.State, StateMachineBehaviour[]> scripts = new Dictionary<RuntimeAnimatorController.State, StateMachineBehaviour[]>();
		string state;
		AnimationClip next;
		readonly List<string> events = new List<string>();
		[SerializeField] RuntimeAnimatorController controller;

		[SerializeField] bool m_ApplyRootMotion;
		static readonly List<Animator> all = new List<Animator>();

		public Animator() { all.Add(this); }

		public RuntimeAnimatorController runtimeAnimatorController { get => controller; set => controller = value; }
		public float speed { get; set; } = 1f;
		public bool applyRootMotion { get => m_ApplyRootMotion; set => m_ApplyRootMotion = value; }
		public bool logWarnings { get; set; } = true;
		public bool keepAnimatorControllerStateOnDisable { get; set; }
		public AnimatorUpdateMode updateMode { get; set; }
		public AnimatorCullingMode cullingMode { get; set; }
		// The root where this frame's motion takes the object (the transform itself once it has been applied).
		public Vector3 deltaPosition { get; private set; }
		public Quaternion deltaRotation { get; private set; } = Quaternion.identity;
		public Vector3 rootPosition => pending ? transform.position + deltaPosition : transform.position;
		public Quaternion rootRotation => pending ? deltaRotation * transform.rotation : transform.rotation;
		bool pending;

		/// <summary>The animation pass of a frame (the engine calls it after Update): every live animator's root motion.</summary>
		internal static void Animate()
		{
			all.RemoveAll(a => a.destroyed);
			foreach (var a in all.ToArray())
				if (!a.go.isAsset && a.isActiveAndEnabled) { a.SendEvents(); a.Move(); }
		}

		// The played states' clips have ended: their animation events call the functions on this object.
		void SendEvents()
		{
			var due = events.ToArray();
			events.Clear();
			foreach (var fn in due)
				foreach (var c in go.GetComponents<MonoBehaviour>())
					if (c.isActiveAndEnabled && EngineHost.Has(c, fn)) EngineHost.Call(c, fn);
		}

		void Played(Func<RuntimeAnimatorController.State, bool> match)
		{
			foreach (var st in controller?.states ?? new RuntimeAnimatorController.State[0])
				if (match(st)) events.AddRange(st.events);
		}

		void Move()
		{
			bool handler = false;
			foreach (var c in go.GetComponents<MonoBehaviour>()) handler |= EngineHost.Has(c, "OnAnimatorMove");
			if (!applyRootMotion && !handler) return;
			float dt = (updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * speed;
			float forward = 0f, turn = 0f;
			foreach (var m in controller?.rootMotion ?? new RuntimeAnimatorController.Motion[0])
				if (m.turn) turn += Get<float>(m.parameter) * m.speed; else forward += Get<float>(m.parameter) * m.speed;
			deltaPosition = transform.forward * (forward * dt);
			deltaRotation = Quaternion.Euler(0f, turn * dt, 0f);
			pending = true;
			try
			{
				if (handler) { foreach (var c in go.GetComponents<MonoBehaviour>()) if (c.isActiveAndEnabled) EngineHost.Call(c, "OnAnimatorMove"); }
				else { transform.position += deltaPosition; transform.rotation = deltaRotation * transform.rotation; }
			}
			finally { pending = false; }
		}

		public AnimatorControllerParameter[] parameters
		{
			get
			{
				var list = new List<AnimatorControllerParameter>();
				foreach (var k in values.Keys) list.Add(new AnimatorControllerParameter { name = k });
				return list.ToArray();
			}
		}

		// A changed parameter moves the graph on to a state the stand-in does not know, or to the state that the
		// controller enters on this integer value: its clip shows or hides the objects it names.
		void Set(string name, object value)
		{
			if (!values.TryGetValue(name, out var old) || !Equals(old, value))
			{
				state = null;
				foreach (var st in controller?.states ?? new RuntimeAnimatorController.State[0])
				{
					if (st.parameter != name || !(value is int i) || i != st.value) continue;
					state = st.clip;
					foreach (var o in st.shows) transform.Find(o.path)?.gameObject.SetActive(o.active);
				}
			}
			values[name] = value;
		}

		T Get<T>(string name) => values.TryGetValue(name, out var v) && v is T t ? t : default;

		public void SetBool(string name, bool value) => Set(name, value);
		public bool GetBool(string name) => Get<bool>(name);
		public void SetFloat(string name, float value) => Set(name, value);
		// Damped: moves the kept value toward the target by the share of dampTime that deltaTime covers.
		public void SetFloat(string name, float value, float dampTime, float deltaTime)
		{
			float cur = Get<float>(name);
			Set(name, dampTime > 0f ? cur + (value - cur) * Math.Min(1f, deltaTime / dampTime) : value);
		}
		public void SetInteger(string name, int value) => Set(name, value);
		public void SetTrigger(string name)
		{
			values[name] = true; state = null;
			foreach (var st in controller?.states ?? new RuntimeAnimatorController.State[0])
			{
				if (st.trigger != name) continue;
				events.AddRange(st.events);
				if (!scripts.TryGetValue(st, out var smbs))
					scripts[st] = smbs = Array.ConvertAll(st.behaviours, b => (StateMachineBehaviour)ScriptableObject.CreateInstance(Assets.ResolveType(b)));
				next = new AnimationClip { name = st.clip };
				try { foreach (var smb in smbs) smb.OnStateEnter(this, new AnimatorStateInfo(null), 0); }
				finally { next = null; }
			}
		}
		public void ResetTrigger(string name) => values[name] = false;

		public void Play(string stateName) { state = stateName; Played(st => st.clip == stateName); }
		public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration) { state = stateName; Played(st => st.clip == stateName); }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(state);
		public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) => default;
		public bool IsInTransition(int layerIndex) => false;

		// One blank clip named after the state last played.
		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			string key = state ?? "";
			if (!clips.TryGetValue(key, out var clip)) clips[key] = clip = new AnimationClip { name = key };
			return new[] { new AnimatorClipInfo(clip) };
		}

		public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex) => next == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo(next) };

		// No avatar: no bone transforms.
		public Transform GetBoneTransform(HumanBodyBones humanBoneId) => null;
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}
}
