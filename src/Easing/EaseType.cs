namespace Easing
{
    /// <summary>
    /// Tween curves by name. Several names are spellings of the same curve (see EaseCurve).
    /// </summary>
    public enum EaseType
    {
        Linear,
        linear,
        EaseInQuad,
        easeInQuad,
        QuadEaseOut,
        easeOutQuad,
        EaseInOutQuad,
        InOutQuad,
        easeOutCubic,
        CubicEaseInOut,
        InOutCubic,
        EaseOutQuart,
        Quintic,
        EaseOutSine,
        EaseInOutSine,
        InOutSin,
        TweenRunningHome,
        EaseOutExpo,
        ExpoEaseOut,
        easeOutExpo,
        CircEaseIn,
        OutCirc,
        easeInOutCirc,
        EaseOutBack,
        OutBack,
        BackEaseOut,
        EaseOutElastic,
        ElasticEaseOut,
        EaseInOutElastic,
        EaseOutBounce
    }
}
