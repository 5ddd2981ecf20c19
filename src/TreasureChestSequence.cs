using UnityEngine;

/// <summary>
/// The finish-island treasure chest's opening sequence (lid, glow, spins flying out), run on the
/// game clock; FinishIslandTreasure plays it, stops it and rewinds it for the next island.
/// </summary>
public class TreasureChestSequence : JellySingleton<TreasureChestSequence, TreasureChestSequence>
{
    /// <summary>
    /// A timeline that runs from 0 to Duration seconds once played.
    /// </summary>
    public class ChestSequence
    {
        private float _startedAt;
        private float _runningTime;

        public float Duration = 3f;
        public bool IsPlaying { get; private set; }

        public float RunningTime
        {
            get { return IsPlaying ? Mathf.Min(_runningTime + Time.time - _startedAt, Duration) : _runningTime; }
            set
            {
                _runningTime = value;
                _startedAt = Time.time;
            }
        }

        public void Play()
        {
            _startedAt = Time.time;
            IsPlaying = true;
            Debug.Log("The treasure chest opens");
        }

        public void Stop()
        {
            _runningTime = RunningTime;
            IsPlaying = false;
        }
    }

    public float SequenceDuration = 3f;
    public ChestSequence Sequence = new ChestSequence();

    public override void Init()
    {
        Sequence.Duration = SequenceDuration;
    }
}
