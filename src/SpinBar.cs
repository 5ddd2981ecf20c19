using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The bar under the wheel showing the spins left against the spin capacity, with the time to the
/// next free spins. Spins come back by ExtraSpinsAmount every NextSpinSeconds up to MaxSpins.
/// </summary>
public class SpinBar : JellySingleton<SpinBar, SpinBar>
{
    [SerializeField] private float _timeToPlay = 0.5f;
    [SerializeField] private float _movementSpeed = 1f;
    private float _oldTimeToPlay;
    private float _oldMovementSpeed;
    private int _powerupCapacity;

    public int MaxSpins { get; private set; } = 50;
    public int ExtraSpinsAmount { get; private set; } = 5;
    public int NextSpinSeconds { get; private set; } = 3600;

    /// <summary>
    /// The capacity shown: a spin-cap power-up's cap while one runs, otherwise MaxSpins.
    /// </summary>
    public int Capacity
    {
        get { return _powerupCapacity > 0 ? _powerupCapacity : MaxSpins; }
    }

    public void Initialize(LoginResponse loginResponse)
    {
        ClientABVariables variables = loginResponse.Variables;
        if (variables != null)
        {
            if (variables.max_spins > 0) MaxSpins = variables.max_spins;
            if (variables.spin_tick_amount > 0) ExtraSpinsAmount = variables.spin_tick_amount;
            if (variables.spin_tick_duration_seconds > 0) NextSpinSeconds = variables.spin_tick_duration_seconds;
        }
        UpdateSpinsBarVisual(loginResponse.PlayerState != null ? loginResponse.PlayerState.Spins : 0);
    }

    public void UpdateSpinsBarVisual(int spins)
    {
        Debug.Log("Spin bar: " + spins + "/" + Capacity + " spins");
    }

    /// <summary>
    /// A spin was taken: the game's count is one less until the server's count arrives.
    /// </summary>
    public void SpinStarted()
    {
        if (GameManager.Instance.Spins > 0)
        {
            GameManager.Instance.Spins--;
            UpdateSpinsBarVisual(GameManager.Instance.Spins);
        }
    }

    public void ShowNextSpinTimer(int spins)
    {
        UpdateSpinsBarVisual(spins);
    }

    /// <summary>
    /// Time until the spins refill to MaxSpins from the current count.
    /// </summary>
    public TimeSpan GetTimeForFullSpins()
    {
        int missing = MaxSpins - GameManager.Instance.Spins;
        if (missing <= 0 || ExtraSpinsAmount <= 0)
        {
            return TimeSpan.Zero;
        }
        int ticks = (missing + ExtraSpinsAmount - 1) / ExtraSpinsAmount;
        TimeSpan untilNext = GameManager.Instance.NextSpinTime;
        if (untilNext < TimeSpan.Zero)
        {
            untilNext = TimeSpan.Zero;
        }
        return untilNext + TimeSpan.FromSeconds((double)(ticks - 1) * NextSpinSeconds);
    }

    public IEnumerator PlayNoMoreSpinsEffect()
    {
        Debug.Log("Spin bar: no more spins");
        yield return new WaitForSeconds(0.5f);
    }

    public void SetNewTimeToPlay(float timeToPlay, float movementSpeed)
    {
        _oldTimeToPlay = _timeToPlay;
        _oldMovementSpeed = _movementSpeed;
        _timeToPlay = timeToPlay;
        _movementSpeed = movementSpeed;
    }

    public void ReturnOldTimeToPlay()
    {
        if (_oldTimeToPlay > 0f)
        {
            _timeToPlay = _oldTimeToPlay;
            _movementSpeed = _oldMovementSpeed;
        }
    }

    /// <summary>
    /// The bar slides out and back; onExited runs once it is out (the texture may then change).
    /// </summary>
    public void PlaySpinBarExitEffect(Action onExited)
    {
        StartCoroutine(ExitEffect(onExited));
    }

    private IEnumerator ExitEffect(Action onExited)
    {
        yield return new WaitForSeconds(_timeToPlay / Mathf.Max(_movementSpeed, 0.01f));
        if (onExited != null)
        {
            onExited();
        }
    }

    public void SwitchToSpinsCapTexture()
    {
    }

    public void SwitchToRegularTexture()
    {
    }

    public void SetPowerupCapacity(int capacity)
    {
        _powerupCapacity = capacity;
    }

    public void ResetPowerupCapacity()
    {
        _powerupCapacity = 0;
    }
}
