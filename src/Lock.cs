/*
 * Runs a treasure-chest lock that stays shut while days remain and must be tapped open once none
 * are left. SetTreasureChestDaysLeft works out the remaining days from the login response, then
 * sets the countdown texts and the cracks texture frame. Taps on the lock only count when no days
 * are left: they crack it in three stages, and the tenth tap disables the collider, runs the
 * BurnLock colour fade and raises OnBrokeLock. Reset puts the lock back to its untouched state.
 * The stored spin count lets the localization event redraw the texts in the new language.
 */
using System;
using System.Collections;
using I2.Loc;
using MideRel.Extensions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Vertical texture offsets of the cracks material. The UNDAMAGED and DAMAGED values pick crack
/// stages; the DAY_LEFT values pick the countdown frame shown while the lock is still shut.
/// </summary>
public class Lock : MonoBehaviour, ITouchable
{
    private const float UNDAMAGED_MATERIAL_OFFSET = 0.24f;
    private const float DAMAGED1_MATERIAL_OFFSET = 0.128f;
    private const float DAMAGED2_MATERIAL_OFFSET = 0.016f;
    private const float DAMAGED3_MATERIAL_OFFSET = -0.096f;
    private const float ONE_DAY_LEFT_OFFSET = 0.352f;
    private const float TWO_DAY_LEFT_OFFSET = 0.464f;
    private const float THREE_DAY_LEFT_OFFSET = 0.576f;
    private const float FOUR_DAY_LEFT_OFFSET = 0.688f;
    private const float FIVE_DAY_LEFT_OFFSET = 0.8f;
    private const int NECESSARY_TAPS = 10;

    [SerializeField]
    private Text _daysNumberText;
    [SerializeField]
    private Text _daysWordText;
    public Renderer LockCracksRenderer;
    public Action OnBrokeLock;
    public ParticleSystem Sparks;
    public ParticleSystem LockParts;
    public float BurnSpeed = 2f;
    private int _tapCount;
    private int _daysLeft;
    private Vector2 _materialOffset;
    private Renderer _thisRenderer;
    /// <summary>
    /// Nullable so the original cracks colour is captured only on the first Reset. Later resets
    /// then restore that colour, not a burnt one left by BurnLock.
    /// </summary>
    private Color? _initialCracksColor;
    /// <summary>
    /// Kept so a language change can recompute the days and texts without new input.
    /// </summary>
    private int _currentFreeSlotSpinCount;    

    public int DaysLeft
    {
        get { return _daysLeft; }
    }

    void Awake()
    {
        Reset();
        // LocalizationManager's event is reached through the type, so it outlives this object;
        // OnDestroy removes the handler.
        LocalizationManager.OnLocalizeEvent += LocalizationManagerOnLocalizeEvent;
    }

    private void LocalizationManagerOnLocalizeEvent()
    {
        // SetTreasureChestDaysLeft reads LoginResponse, so a language change before login must not
        // call it.
        if (LoginResponseContainer.LoginResponse == null)
        {
            return;
        }

        SetTreasureChestDaysLeft(_currentFreeSlotSpinCount);
    }

    public void Reset()
    {
        _thisRenderer = GetComponent<Renderer>();
        _thisRenderer.enabled = true;
        GetComponent<Collider>().enabled = true;
        LockCracksRenderer.enabled = true;
        _tapCount = 0;
        // Reset returns the cracks texture to the undamaged frame and its original colour, the
        // lock to black, and cancels any burn in progress.
        _materialOffset = new Vector2(0f, UNDAMAGED_MATERIAL_OFFSET);
        LockCracksRenderer.material.SetTextureOffset("_MainTex", _materialOffset);
        if (!_initialCracksColor.HasValue)
        {
            _initialCracksColor = LockCracksRenderer.material.color;
        }
        LockCracksRenderer.material.color = _initialCracksColor.Value;
        _thisRenderer.material.color = Color.black;
        // This stops every coroutine on this component. That includes BurnLock, which would
        // otherwise keep overwriting the colours just restored, and any lock animation started
        // from OnTouch.
        StopAllCoroutines();
    }

    public void SetTreasureChestDaysLeft(int freeSlotSpinCount)
    {
        _currentFreeSlotSpinCount = freeSlotSpinCount;
        // For example, an allowed amount of 5 with 3 spins used gives 2 days: the plural word and
        // offset 0.464.
        _daysLeft = LoginResponseContainer.LoginResponse.Variables.slot_treasure_open_free_spin_amount - freeSlotSpinCount;

        var daysText = _daysLeft.ToString();
        var wordText = PirateKingStrings.SimpleWords.DaysUpperCase;
        // Only 0 to 5 have a frame. Any other value shows its number but leaves the texture offset
        // as it was.
        switch (_daysLeft)
        {
            case 0:
                _materialOffset.y = UNDAMAGED_MATERIAL_OFFSET;
                // With no days left the texts are blanked and the undamaged crack frame is shown,
                // ready for tapping.
                daysText = String.Empty;
                wordText = String.Empty;
                break;
            case 1:
                _materialOffset.y = ONE_DAY_LEFT_OFFSET;
                wordText = PirateKingStrings.SimpleWords.DayUpperCase;
                break;
            case 2:
                _materialOffset.y = TWO_DAY_LEFT_OFFSET;
                break;
            case 3:
                _materialOffset.y = THREE_DAY_LEFT_OFFSET;
                break;
            case 4:
                _materialOffset.y = FOUR_DAY_LEFT_OFFSET;
                break;
            case 5:
                _materialOffset.y = FIVE_DAY_LEFT_OFFSET;
                break;
        }

        _daysNumberText.text = daysText;
        _daysWordText.text = wordText;
        LockCracksRenderer.material.SetTextureOffset("_MainTex", _materialOffset);
    }

    public void OnTouch()
    {
        // While days remain, taps do nothing: no count, sparks or sound.
        if (_daysLeft > 0)
        {
            return;
        }

        _tapCount++;

        var point = MouseHelper.GetMouseRaycastPoint();
        // A zero vector is taken as no hit, so the sparks stay where they last played.
        if (point != Vector3.zero)
        {
            Sparks.transform.position = point;
        }
        Sparks.Play();
        StartCoroutine(TreasureChest.Instance.PlayAnimation(TreasureChest.AnimationType.MoveLock, true));
        CameraShake.Instance.Shake( 0.075f, 0.025f );
        // Pitch rises with each tap: tap 1 gives 0.6, tap 5 gives 1.0 and tap 10 gives 1.5.
        AudioManager.Instance.PlayFX( AudioManager.SoundFXType.TreasureHit,false, Mathf.Lerp( 0.5f,1.5f,_tapCount/10f ) );
        // Cracks deepen on taps 1, 3 and 6; the taps in between only give feedback.
        switch (_tapCount)
        {
            case 1:
                _materialOffset.y = DAMAGED1_MATERIAL_OFFSET;
                LockCracksRenderer.material.SetTextureOffset("_MainTex", _materialOffset);
			    break;
            case 3:
			    _materialOffset.y = DAMAGED2_MATERIAL_OFFSET;
                LockCracksRenderer.material.SetTextureOffset("_MainTex", _materialOffset);
			    break;
		    case 6:
			    _materialOffset.y = DAMAGED3_MATERIAL_OFFSET;
                LockCracksRenderer.material.SetTextureOffset("_MainTex", _materialOffset);
			    break;
		    case NECESSARY_TAPS:
                // Disabling the collider stops further touches from reaching this lock once it
                // breaks.
                GetComponent<Collider>().enabled = false;
                StartCoroutine(BurnLock());
                CameraShake.Instance.Shake(0.05f, 0.0004f);
                OnBrokeLock.SafeInvoke();
			    break;
        }
    }

    public void OnRelease()
    {

    }

    IEnumerator BurnLock()
    {
        var lockColor = _thisRenderer.material.color;
        var initialLockColor = lockColor;
        Color targetLockColor = new Vector4(1f, 0.84f, 0.596f, 1f);
        var cracksColor = LockCracksRenderer.material.color;
        var initialCracksColor = cracksColor;
        // The alpha target of 0 fades the cracks out while the lock body lerps toward the warm
        // colour.
        Color targetCracksColor = new Vector4(
            FIVE_DAY_LEFT_OFFSET,
            FIVE_DAY_LEFT_OFFSET,
            FIVE_DAY_LEFT_OFFSET,
            0f);

        var progress = 0f;
        while (progress < 1)
        {
            // With BurnSpeed 2 the fade takes about half a second. Color.Lerp clamps, so the last
            // step, where progress passes 1, lands exactly on the targets.
            progress += Time.deltaTime*BurnSpeed;

            lockColor = Color.Lerp(initialLockColor, targetLockColor, progress);
            _thisRenderer.material.color = lockColor;
            cracksColor = Color.Lerp(initialCracksColor, targetCracksColor, progress);
            LockCracksRenderer.material.color = cracksColor;
            yield return new WaitForEndOfFrame();
        }
    }

    protected void OnDestroy()
    {
        LocalizationManager.OnLocalizeEvent -= LocalizationManagerOnLocalizeEvent;
    }
}
