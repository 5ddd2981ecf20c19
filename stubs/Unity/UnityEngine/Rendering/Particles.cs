// Stand-in for the Unity engine (UnityEngine.ParticleSystem): settings held, playing state on the game clock, no particles simulated.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		float _playStart;
		bool _playing;
		ParticleSystem.Particle[] _particles = new Particle[0];
		int _count;

		public float duration { get; set; } = 1f;
		public bool loop { get; set; }
		public Color startColor { get; set; } = Color.white;
		public float startSize { get; set; } = 1f;
		public float startLifetime { get; set; } = 1f;
		public int maxParticles { get; set; } = 1000;
		public EmissionModule emission => new EmissionModule(this);

		internal bool emissionEnabled = true;
		internal MinMaxCurve emissionRate = new MinMaxCurve(10f);

		// A non-looping system plays for its duration plus the last particles' lifetime.
		public bool isPlaying => _playing && (loop || Time.time - _playStart < duration + startLifetime);
		public bool isPaused { get; private set; }

		public void Play() => Play(true);
		public void Play(bool withChildren)
		{
			if (!isPaused)
				_playStart = Time.time;
			_playing = true;
			isPaused = false;
		}

		public void Stop() => Stop(true);
		public void Stop(bool withChildren)
		{
			_playing = false;
			isPaused = false;
		}

		public void Pause() => Pause(true);
		public void Pause(bool withChildren)
		{
			if (isPlaying)
				isPaused = true;
			_playing = false;
		}

		public void Clear() => Clear(true);
		public void Clear(bool withChildren) => _count = 0;

		public void Emit(int count) => _count = System.Math.Min(maxParticles, _count + count);

		public void SetParticles(Particle[] particles, int size = -1)
		{
			_particles = particles ?? new Particle[0];
			_count = size < 0 ? _particles.Length : System.Math.Min(size, _particles.Length);
		}

		public struct MinMaxCurve
		{
			public MinMaxCurve(float constant) { constantMax = constant; }

			public float constantMax { get; set; }
			public float constant { get => constantMax; set => constantMax = value; }

			public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
		}

		// A view on the system: its setters write through, as in Unity.
		public struct EmissionModule
		{
			readonly ParticleSystem _system;

			internal EmissionModule(ParticleSystem system) { _system = system; }

			public bool enabled { get => _system.emissionEnabled; set => _system.emissionEnabled = value; }
			public MinMaxCurve rate { get => _system.emissionRate; set => _system.emissionRate = value; }
		}

		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public Color32 startColor { get; set; }
			public float startSize { get; set; }
			public float startLifetime { get; set; }
		}
	}
}
