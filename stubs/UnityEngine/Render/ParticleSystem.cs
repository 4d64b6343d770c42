// Stand-in for UnityEngine's ParticleSystem (plain: emits nothing; a non-looping system counts as finished at once).
namespace UnityEngine
{
	public enum ParticleSystemStopAction { None, Disable, Destroy, Callback }

	public class ParticleSystem : Component
	{
		bool _loop = true, _playing = true, _emission = true;
		ParticleSystemStopAction _stopAction;
		MinMaxGradient _startColor = new MinMaxGradient(new Color(1f, 1f, 1f, 1f));

		// Unity's module structs write through to their system; these do the same.
		public struct MainModule
		{
			readonly ParticleSystem ps;
			internal MainModule(ParticleSystem ps) { this.ps = ps; }
			public bool loop { get => ps._loop; set { ps._loop = value; ps.Settle(); } }
			public ParticleSystemStopAction stopAction { get => ps._stopAction; set { ps._stopAction = value; ps.Settle(); } }
			public MinMaxGradient startColor { get => ps._startColor; set => ps._startColor = value; }
		}

		public struct EmissionModule
		{
			readonly ParticleSystem ps;
			internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
			public bool enabled { get => ps._emission; set => ps._emission = value; }
		}

		public struct MinMaxGradient
		{
			readonly Color color;
			public MinMaxGradient(Color color) { this.color = color; }
			public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
		}

		public MainModule main => new MainModule(this);
		public EmissionModule emission => new EmissionModule(this);
		public bool loop { get => _loop; set { var m = main; m.loop = value; } }
		public int particleCount => 0;
		// A looping system that plays goes on until stopped; any other is finished at once.
		public bool isStopped => !(_playing && _loop);

		public void Play() { _playing = true; Settle(); }
		public void Clear() { }

		// When the system counts as stopped and asks to be destroyed on stop, its object goes.
		void Settle()
		{
			if (_playing && !_loop && _stopAction == ParticleSystemStopAction.Destroy)
			{
				_playing = false;
				Object.Destroy(gameObject);
			}
		}
	}
}
