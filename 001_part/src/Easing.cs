/// <summary>
/// Easing curves for the tweens: each runs from "from" at t = 0 to "to" at t = 1.
/// </summary>
public class Easing
{
    public enum EasingType
    {
        Linear,
        EaseIn,
        EaseOut,
        EaseInOut,
    }

    /// <summary>
    /// Quadratic curves: EaseIn starts slowly, EaseOut ends slowly, EaseInOut does both.
    /// </summary>
    public static float Ease(EasingType type, float from, float to, float t)
    {
        switch (type)
        {
            case EasingType.EaseIn:
                t = t * t;
                break;
            case EasingType.EaseOut:
                t = t * (2 - t);
                break;
            case EasingType.EaseInOut:
                t = t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
                break;
        }
        return from + (to - from) * t;
    }
}
