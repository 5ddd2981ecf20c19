/*
 * Fast-spin settings read from a LoginResponse by SetupController, plus ShouldSpinFast, which
 * decides from the current spins amount.
 */
namespace PirateKings.Game.FastSpin
{
    public interface IFastSpinController
    {
        bool IsFeatureFlagEnabled { get; }

        int MinAmountToFastSpin { get; }

        float MinSpinTimeSecs { get; }

        void SetupController(LoginResponse loginResponse);

        bool ShouldSpinFast(int currentSpinsAmount);
    }
}
