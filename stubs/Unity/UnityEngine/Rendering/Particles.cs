// Stand-in for the Unity engine (UnityEngine.ParticleSystem): settings held, playing state on the game clock, no particles simulated.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		float _playStart;
		bool _playing;

		public float duration { get; set; } = 1f;
		public bool loop { get; set; }
		public Color startColor { get; set; } = Color.white;
		public float startSize { get; set; } = 1f;
		public float startLifetime { get; set; } = 1f;
		public EmissionModule emission => new EmissionModule(this);

		internal bool emissionEnabled = true;
		internal MinMaxCurve emissionRate = new MinMaxCurve(10f);

		// A non-looping system plays for its duration plus the last particles' lifetime.
		public bool isPlaying => _playing && (loop || Time.time - _playStart < duration + startLifetime);
		public bool isPaused => false;

		public void Play() => Play(true);
		public void Play(bool withChildren)
		{
			_playStart = Time.time;
			_playing = true;
		}

		public void Stop() => Stop(true);
		public void Stop(bool withChildren) => _playing = false;

		public void Clear() { }

		public void Emit(int count) { }

		public void SetParticles(Particle[] particles, int size = -1) { }

		public struct MinMaxCurve
		{
			public MinMaxCurve(float constant) { constantMax = constant; }

			public float constantMax { get; set; }
		}

		// A view on the system: its setters write through, as in Unity.
		public struct EmissionModule
		{
			readonly ParticleSystem _system;

			internal EmissionModule(ParticleSystem system) { _system = system; }

			public bool enabled { get => _system.emissionEnabled; set => _system.emissionEnabled = value; }
			public MinMaxCurve rate { get => _system.emissionRate; set => _system.emissionRate = value; }
		}

		public struct Particle { }
	}
}
