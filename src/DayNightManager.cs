/*
 * Drives a day-night cycle from the local wall clock, or from _testHour when IsTest is set. Each
 * frame, Update sends the fraction of the day to the sky material's _GameTime and turns SunMoon
 * about its local x axis along a piecewise angle curve. The ambient color sampled from
 * GradientAmbient is pushed to every renderer in _ambientRenderers only on selected frames.
 * TotalDaySeconds is the one time source all of these read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DayNightManager : MonoBehaviour
{
    private const int SECONDS_PER_HOUR = 3600;
    private const int SECONDS_PER_DAY = 86400;
    private const string SHADER_AMBIENT_COLOR_PROPERTY_NAME = "_AmbientColor";
    private const string SKY_SHADER_GAME_TIME_PROPERTY_NAME = "_GameTime";

    #region Fields

    /// <summary>
    ///  Do not change this flag during runtime.
    /// </summary>
    [SerializeField]
    public bool IsTest = false;

    [SerializeField]
    private bool _useTestColor = false;

    [SerializeField]
    public float _testHour = 0;

    [SerializeField]
    private List<Renderer> _ambientRenderers;

    public float TimeMultiplier = 1f;
    public Renderer SkyCylinder;
    public Transform SunMoon;
    public int ShowSun = 9;
    public int ShowMoon = 20;
    public float SunMoonOffset = 0;
    public GameObject FireFlies;

    public Color TestColor = Color.gray;

    public Gradient GradientAmbient;

    public bool TestTime = false;
    private int _ambientHourChange;
    private float _ambientLightProgress = 0;

    private Color _initialAmbientLight;
    private Color _targetAmbientLight;

    #endregion

    #region Properties

    /// <summary>
    /// Samples the gradient at the day fraction, e.g. 18:00 is 64800 / 86400 = 0.75.
    /// </summary>
    private Color TimedAmbientLightColor
    {
        get
        {
            return GradientAmbient.Evaluate(TotalDaySeconds / SECONDS_PER_DAY);
        }
    }

    #endregion

    #region Pull

    private Vector2 _textureOffset;
    private Vector3 _sunMoonRotation;
    private Material _skyMat;

    #endregion Pull

    /// <summary>
    /// Only x is recomputed each frame, so y and z are zeroed once here and stay fixed.
    /// </summary>
    private void ResetSunMoonRotation()
    {
        _sunMoonRotation.y = 0;
        _sunMoonRotation.z = 0;
    }

    private int _startExecuteFrame;
    private int _forceSetAmbientThresholdFrames = 30;
    private static int AMBIENT_COLOR_CALC_FRAME_SKIP_INTERVAL = 30;

    protected void Awake()
    {
        // Sets the refresh period to 300 seconds' worth of frames: a target of 60 gives 18000
        // frames, and any value under 30, including -1, gives 9000.
        AMBIENT_COLOR_CALC_FRAME_SKIP_INTERVAL = 300 * Mathf.Max(Application.targetFrameRate, 30);
    }

    // Use this for initialization
    private void Start()
    {
        ResetSunMoonRotation();
        _skyMat = SkyCylinder.material;

        _startExecuteFrame = Time.frameCount;
    }

    private void Update()
    {
        // update rotation of the dome
        _skyMat.SetFloat(SKY_SHADER_GAME_TIME_PROPERTY_NAME, Mathf.Lerp(0, 1, TotalDaySeconds / SECONDS_PER_DAY));

        // update rotation of the celestial bodies

        _sunMoonRotation.x = CalculateSunMoonRotationX();

        SunMoon.localEulerAngles = _sunMoonRotation;

        SetAmbientLightIfRequired();
    }

    private void SetAmbientLightIfRequired()
    {
        //Internal measure in place to check whether this method was called by update within the first few frames of the script's execution
        bool isCallSourceUpdateInitialCalls = (Time.frameCount - _startExecuteFrame < _forceSetAmbientThresholdFrames);
        // Ambient color is applied on each of the first 30 frames after Start, then only on frames
        // whose count is a multiple of the interval, or on every frame while IsTest is on so
        // changes to _testHour show at once.
        bool isCallSourceRegularUpdate = (Time.frameCount % AMBIENT_COLOR_CALC_FRAME_SKIP_INTERVAL == 0);

        if (isCallSourceUpdateInitialCalls || isCallSourceRegularUpdate || IsTest)
        {
            SetAmbientRendererColorAccordingToAmbientLight(TimedAmbientLightColor);
        }
    }

    private void SetAmbientRendererColorAccordingToAmbientLight(Color ambientLightColor)
    {
        foreach (var ambientRenderer in _ambientRenderers)
        {
            ambientRenderer.material.SetColor(SHADER_AMBIENT_COLOR_PROPERTY_NAME, ambientLightColor);
        }
    }

    private float CalculateSunMoonRotationX()
    {
        float currHour = TotalDaySeconds / 60 / 60;

        if (currHour >= ShowSun && currHour < ShowMoon)
        {
            // Daytime arc: with ShowSun 9 and ShowMoon 20, 14:30 gives t = 5.5 / 11 = 0.5 and an
            // angle of 25.
            return Mathf.Lerp(60f, -10, (currHour - ShowSun) / (ShowMoon - ShowSun));
        }
        else if (currHour >= ShowMoon)
        {
            // Evening runs from -121 toward -150.7 over four hours and reaches it at midnight.
            return Mathf.Lerp(-121f, -150.7f, (currHour - ShowMoon) / 4f);
        }
        else
        {
            // After midnight the angle goes from -150.7 to -190 over six hours; Mathf.Lerp clamps
            // t at 1, so it holds -190 from 06:00 until ShowSun.
            return Mathf.Lerp(-150.7f, -190, (currHour) / 6);
        }
    }

    private float TotalDaySeconds
    {
        get
        {
            if (IsTest)
            {
                // Test time: a _testHour of 6.5 gives 23400 seconds.
                return _testHour * SECONDS_PER_HOUR;
            }

            TimeSpan currentTimeOfDay = DateTime.Now.TimeOfDay;
            float totalDaySeconds = (float)currentTimeOfDay.TotalSeconds;
            return totalDaySeconds;
        }
    }
}
