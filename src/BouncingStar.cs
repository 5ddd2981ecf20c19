/*
 * Animates a collectible star that bounces inside a Min–Max box under friction and gravity, then
 * flies to the GUI star counter. PlayAnimation starts a run and schedules StopAnimation as a time
 * cap. Update moves the star each frame and calls StopAnimation once it settles. StopAnimation
 * schedules CollectStar three seconds later unless a click collects the star first.
 * _canCollectStar lets only the first collection play the sound and the flight, and Remove cancels
 * both timers. A GUI star moves in local space with no depth motion; a world star moves in world
 * space.
 */
using MideRel;
using UnityEngine;

public class BouncingStar : MonoBehaviour
{
    #region Public Members

    public bool IsGUIStar;

    /// <summary>
    /// Bounds of the bouncing box, in local coordinates for a GUI star and in world coordinates
    /// otherwise, matching what Position reads.
    /// </summary>
    public Vector2 Max = new Vector2(12.0f, 50.0f);
    public Vector2 Min = new Vector2(-12.0f, 4.5f);
    public float MaxAnimationTime = 3.0f;
    public int MaxCameraDistance = 60;
    public float VelocityMultiplier = 1.0f;
    public float MaxStarSize = 1.25f;
    public int MinCameraDistance = 30;
    public float MinStarSize = 0.9f;
    /// <summary>
    /// VelocityX and VelocityY seed _velocityX and _velocityY on each run, while VelocityZ is read
    /// every frame; BuildingAnimation overwrites VelocityX and VelocityZ before playing.
    /// </summary>
    public float VelocityX = 0.05f;
    public float VelocityY = 0.55f;
    public float VelocityZ = 0.01f;
    public float _friction = 0.985f;
    public float _gravity = 0.015f;

    #endregion

    #region Private Members

    private bool _canCollectStar;
    private float _velocityX;
    private float _velocityY;

    private Transform _transform;

    #endregion

    #region Unity methods

    private void Update()
    {
        // Velocity flips only while moving toward the wall, so a star that overshoots a bound is
        // not flipped back and forth every frame.
        if (Position.x <= Min.x && _velocityX < 0)
        {
            _velocityX = -_velocityX;
        }
        if (Position.x >= Max.x && _velocityX > 0)
        {
            _velocityX = -_velocityX;
        }
        if (Position.y <= Min.y && _velocityY < 0)
        {
            _velocityY = -_velocityY;
            // Only a strong bounce plays a sound: the reflected upward speed must be at least 0.5.
            if (_velocityY >= 0.5f)
            {
                AudioManager.Instance.PlayFX(AudioManager.SoundFXType.StarBounce);
            }
        }
        if (Position.y >= Max.y && _velocityY > 0)
        {
            _velocityY = -_velocityY;
        }

        // Friction and gravity act once per frame and are not scaled by time; with the defaults
        // the first frame turns 0.55 into 0.55 × 0.985 − 0.015 = 0.52675, and 0.05 into 0.04925.
        _velocityX *= _friction;
        _velocityY *= _friction;
        _velocityY -= _gravity;

        var velocity = new Vector3(_velocityX, _velocityY, IsGUIStar ? 0 : VelocityZ);
        velocity *= VelocityMultiplier;

        velocity *= Time.deltaTime;
        var resPos = Position + velocity;

        // Keeps the star from sinking below the floor by pinning y to Min.y and cutting vertical
        // speed to 80%.
        if (resPos.y + velocity.y < Min.y)
        {
            _velocityY *= 0.8f;
            resPos.y = Min.y;
        }

        Position = resPos;

        if (Mathf.Abs(_velocityX) < 0.001 && Mathf.Abs(_velocityY) < 0.01)
        {
            StopAnimation();
        }
    }

    private void StopAnimation()
    {
        enabled = false;
        // Invoke finds methods by their string name, so renaming CollectStar or StopAnimation
        // silently breaks these timers.
        Invoke("CollectStar", 3);
    }

    //---------------------------------------------------------------
    private void Awake()
    {
        // Adding 1000 to the render queue draws the star after materials with lower queue values.
        GetComponent<Renderer>().material.renderQueue += 1000;
        gameObject.SetActive(false);
        _transform = transform;
    }

    private Vector3 Position
    {
        get { return IsGUIStar ? _transform.localPosition : _transform.position; }
        set
        {
            if (IsGUIStar)
            {
                _transform.localPosition = value;
            }
            else
            {
                _transform.position = value;
            }
        }
    }

    #endregion

    #region Public Methods

    //---------------------------------------------------------------
    public void PlayAnimation()
    {
        // Replaying an active star collects the current one first, so each run is awarded before
        // the restart.
        if (gameObject.activeSelf)
        {
            CancelInvoke("StopAnimation");
            CollectStar();
        }
        gameObject.SetActive(true);
        if (!IsGUIStar)
        {
            _transform.localPosition = new Vector3(0, 0, 0);
            var distance = Vector3.Distance(transform.position, CameraManager.Instance.transform.position);
            distance = Mathf.Clamp(distance, MinCameraDistance, MaxCameraDistance);
            // Scale grows linearly with camera distance; with the defaults a distance of 45 gives
            // (15 / 30) × 0.35 + 0.9 = 1.075, and distances under 30 or over 60 are clamped first.
            var scale = ((distance - MinCameraDistance) / (MaxCameraDistance - MinCameraDistance) * (MaxStarSize - MinStarSize) + MinStarSize);
            var vScale = Vector3.one * scale;
            transform.localScale = vScale;
        }
        else
        {
            _transform.localPosition = new Vector3(0, 0, _transform.localPosition.z);
        }

        _velocityX = VelocityX;
        _velocityY = VelocityY;

        enabled = true;
        _canCollectStar = true;
        // Time cap: even if the star never settles, StopAnimation runs after MaxAnimationTime
        // seconds.
        Invoke("StopAnimation", MaxAnimationTime);
    }

    //---------------------------------------------------------------
    public void StarClicked()
    {
        CollectStar();
    }

    //---------------------------------------------------------------
    public void CollectStar()
    {
        // Clicks, the timer and replays can all reach this point, and the flag lets only the first
        // one through.
        if (!_canCollectStar)
        {
            return;
        }

        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.StarGain);

        Remove();
        var endPoint = GUIManager.Instance.StarWonPS.transform.position;

        Vector3 startPoint;
        if (IsGUIStar)
        {
            startPoint = _transform.position;
        }
        else
        {
            // World stars are converted to a GUI point, so the flying star starts where this one
            // appears on screen.
            startPoint = CameraManager.WorldPointToGUIPoint(gameObject.transform.position);
        }
        GUIManager.Instance.FlyingStar.Play(startPoint, endPoint, IsGUIStar);
    }

    //---------------------------------------------------------------
    public void Remove()
    {
        enabled = false;
        _canCollectStar = false;
        CancelInvoke("CollectStar");
        CancelInvoke("StopAnimation");
        gameObject.SetActive(false);
    }

    #endregion
}
