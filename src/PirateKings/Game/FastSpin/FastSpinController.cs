namespace PirateKings.Game.FastSpin
{
    /// <summary>
    /// Fast-spin settings from the login response's variables: the flag, the least spin count that
    /// allows a fast spin, and the shortest spin time.
    /// </summary>
    public class FastSpinController : IFastSpinController
    {
        public bool IsFeatureFlagEnabled { get; private set; }

        public int MinAmountToFastSpin { get; private set; }

        public float MinSpinTimeSecs { get; private set; }

        public void SetupController(LoginResponse loginResponse)
        {
            var variables = loginResponse.Variables;
            IsFeatureFlagEnabled = variables.fast_spin_enabled;
            MinAmountToFastSpin = variables.fastspin_min_amount;
            // The server sends milliseconds.
            MinSpinTimeSecs = variables.fastspin_min_spin_time_ms / 1000f;
            Debugger.Log(string.Format("Fast spin: enabled {0}, min amount {1}, min time {2}s", IsFeatureFlagEnabled, MinAmountToFastSpin, MinSpinTimeSecs));
        }

        public bool ShouldSpinFast(int currentSpinsAmount)
        {
            return currentSpinsAmount >= MinAmountToFastSpin;
        }
    }
}
