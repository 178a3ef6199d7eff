/*
 * GoKit tween helpers for UI and general Unity objects. Each one builds a GoTweenConfig, starts it
 * with Go.to and returns the tween, so callers can wait on or stop it. The colour helpers tween a
 * whole colour property toward a target that differs in one channel, and the other helpers target
 * RectTransform anchors and position, Image fill, CanvasGroup alpha or named properties. bounce
 * and pulsate set up ping-pong loops on a Transform or a GameObject's transform.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Extensions
{
public static class GoKitTweenExtensions
{
    /// <summary>
    /// For an Image the tweened property is "color", and the Graphic overload does the work.
    /// </summary>
    public static GoTween alphaTo( this Image self, float duration, float endValue, bool isRelative = false, float delay = 0f )
    {
        return alphaTo(self as Graphic, "color", duration, endValue, isRelative, delay);
    }

    // called by the overload above
    public static GoTween alphaTo( this Graphic self, string propertyName, float duration, float endValue, bool isRelative = false, float delay = 0f )
    {
        // Reads the current colour through GoKit's property getter, so the tween target keeps the
        // present RGB and changes only one channel. A relative tween adds its target to the colour,
        // so it starts from clear instead.
        Color color = isRelative ? Color.clear : GoTweenUtils.getterForProperty<System.Func<Color>>( self, propertyName )();
        color.a = endValue;
        return Go.to( self, duration, new GoTweenConfig().colorProp( propertyName, color, isRelative ).setDelay( delay ) );
    }
        /// <summary>
        /// Same scheme as alphaTo, but for red. An absolute tween keeps the current green, blue and
        /// alpha, and a relative one targets a colour that is clear except for red. greenTo and
        /// blueTo follow the same pattern.
        /// </summary>
        public static GoTween redTo(this Graphic self, string propertyName, float duration, float endValue, bool isRelative = false, float delay = 0f)
        {
            Color color = isRelative ? Color.clear : GoTweenUtils.getterForProperty<System.Func<Color>>(self, propertyName)();
            color.r = endValue;
            return Go.to(self, duration, new GoTweenConfig().colorProp(propertyName, color, isRelative).setDelay(delay));
        }
        public static GoTween greenTo(this Graphic self, string propertyName, float duration, float endValue, bool isRelative = false, float delay = 0f)
        {
            Color color = isRelative ? Color.clear : GoTweenUtils.getterForProperty<System.Func<Color>>(self, propertyName)();
            color.g = endValue;
            return Go.to(self, duration, new GoTweenConfig().colorProp(propertyName, color, isRelative).setDelay(delay));
        }
        public static GoTween blueTo(this Graphic self, string propertyName, float duration, float endValue, bool isRelative = false, float delay = 0f)
        {
            Color color = isRelative ? Color.clear : GoTweenUtils.getterForProperty<System.Func<Color>>(self, propertyName)();
            color.b = endValue;
            return Go.to(self, duration, new GoTweenConfig().colorProp(propertyName, color, isRelative).setDelay(delay));
        }

    /// <summary>
    /// Tweening the CanvasGroup's alpha fades the group and all of its children together.
    /// </summary>
    public static GoTween alphaTo( this CanvasGroup self, float duration, float endValue, bool isRelative = false, float delay = 0f )
    {
        return Go.to( self, duration, new GoTweenConfig().floatProp( "alpha", endValue, isRelative ).setDelay( delay ) );
    }
        /// <summary>
        /// The ease defaults to QuadOut. The completion handler is set only when one is given, so a
        /// null argument leaves the config's own handler in place.
        /// </summary>
        public static GoTween fillAmountTo(this Image self, float duration, float endValue, GoEaseType easeTye = GoEaseType.QuadOut, bool isRelative = false, float delay = 0f, System.Action<AbstractGoTween> onCompleteHandler = null)
        {
            GoTweenConfig goTweenConfig = new GoTweenConfig();
            goTweenConfig.floatProp("fillAmount", endValue, isRelative).setDelay(delay);
            goTweenConfig.easeType = easeTye;

            if (onCompleteHandler != null)
                goTweenConfig.onCompleteHandler = onCompleteHandler;

            return Go.to(self, duration, goTweenConfig);
        }

        public static GoTween anchoredPositionTo(this Transform self, float duration, Vector2 endValue, bool isRelative = false, float delay = 0f)
        {
            return Go.to(self, duration, new GoTweenConfig().anchoredPosition(endValue, isRelative).setDelay(delay));
        }

        /// <summary>
        /// Moves only x. The target's y is the current y for an absolute tween, or 0 for a relative
        /// one, so y stays put. With anchoredPosition (10, 30) and endValue 50, the absolute target
        /// is (50, 30) and the relative offset is (50, 0). The type check is exact, and for any
        /// other type y stays 0 after the warning.
        /// </summary>
        public static GoTween anchoredPositionXTo(this Transform self, float duration, float endValue, bool isRelative = false, float delay = 0f)
        {
            Vector2 endValueVector = new Vector2(endValue, 0.0f);
            if (self.GetType() == typeof(RectTransform))
            {
                endValueVector.y = isRelative ? 0.0f : (self as RectTransform).anchoredPosition.y;
            }
            else
            {
                Debug.LogWarning("Extensions::anchoredPositionXTo(): self is no RectTransform!");
            }
            return Go.to(self, duration, new GoTweenConfig().anchoredPosition(endValueVector, isRelative).setDelay(delay));
        }

        /// <summary>
        /// Mirror of anchoredPositionXTo for y, keeping x in place the same way.
        /// </summary>
        public static GoTween anchoredPositionYTo(this Transform self, float duration, float endValue, bool isRelative = false, float delay = 0f)
        {
            Vector2 endValueVector = new Vector2(0.0f, endValue);
            if (self.GetType() == typeof(RectTransform))
            {
                endValueVector.x = isRelative ? 0.0f : (self as RectTransform).anchoredPosition.x;
            }
            else
            {
                Debug.LogWarning("MA.Extensions::anchoredPositionYTo(): self is no RectTransform!");
            }
            return Go.to(self, duration, new GoTweenConfig().anchoredPosition(endValueVector, isRelative).setDelay(delay));
        }

        /// <summary>
        /// Starts two tweens with the same duration, delay and ease, one for anchorMin and one for
        /// anchorMax, and returns only the anchorMax tween. The anchorMin tween runs apart from
        /// whatever the caller does with the returned one.
        /// </summary>
        public static GoTween anchorsTo(this Transform self, float duration, Rect endValue, GoEaseType easeType = GoEaseType.Linear, bool isRelative = false, float delay = 0f)
        {
            if (self.GetType() != typeof(RectTransform))
            {
                Debug.LogWarning("MA.Extensions::anchorsTo(): self is no RectTransform!");
            }
            Go.to(self, duration, new GoTweenConfig().anchorMin(new Vector2(endValue.xMin, endValue.yMin), isRelative).setDelay(delay).setEaseType(easeType));
            return Go.to(self, duration, new GoTweenConfig().anchorMax(new Vector2(endValue.xMax, endValue.yMax), isRelative).setDelay(delay).setEaseType(easeType));
        }
        

    // Some general Int and Float GoTween extensions to be added to UnityEngine.Object:
    public static GoTween intTo(this UnityEngine.Object self, string propertyName, float duration, int endValue, bool isRelative = false, float delay = 0f)
    {
        // Tweens an int property of any Unity object by name through IntTweenProperty. floatTo
        // below does the same for floats with FloatTweenProperty.
        return Go.to(self, duration, new GoTweenConfig()
            .addTweenProperty(new IntTweenProperty(propertyName, endValue, isRelative)).setDelay(delay));
    }

    public static GoTween floatTo(this UnityEngine.Object self, string propertyName, float duration, float endValue, bool isRelative = false, float delay = 0f)
    {
        return Go.to(self, duration, new GoTweenConfig()
            .addTweenProperty(new FloatTweenProperty(propertyName, endValue, isRelative)).setDelay(delay));
    }

    /// <summary>
    /// Moves the local position by bounceDirection and back. The loop is PingPong with repetitions
    /// * 2 iterations, so repetitions 1 gives one trip out and one back. isRelative defaults to
    /// true, which makes bounceDirection an offset from the current position. self must be a
    /// Transform or a GameObject, in which case its transform is used.
    /// </summary>
    public static GoTween bounce(this UnityEngine.Object self, float duration, Vector3 bounceDirection, int repetitions = 1, GoEaseType easeType = GoEaseType.QuadOut, bool isRelative = true, float delay = 0f)
    {
        GoTweenConfig tweenConfig = new GoTweenConfig();
        tweenConfig.localPosition(bounceDirection, isRelative);
        tweenConfig.loopType = GoLoopType.PingPong;
        tweenConfig.iterations = repetitions * 2;
        tweenConfig.easeType = easeType;
        tweenConfig.delay = delay;
        if (self is Transform)
            return Go.to(self, duration, tweenConfig);
        return Go.to((self as UnityEngine.GameObject).transform, duration, tweenConfig);
    }

    /// <summary>
    /// Same ping-pong setup as bounce, but on uniform scale. isRelative defaults to false here, so
    /// scale is the absolute size reached at the top of each pulse.
    /// </summary>
    public static GoTween pulsate(this UnityEngine.Object self, float duration, float scale, int repetitions = 1, GoEaseType easeType = GoEaseType.QuadOut, bool isRelative = false, float delay = 0f)
    {
        GoTweenConfig tweenConfig = new GoTweenConfig();
        tweenConfig.scale(scale, isRelative);
        tweenConfig.loopType = GoLoopType.PingPong;
        tweenConfig.iterations = repetitions * 2;
        tweenConfig.easeType = easeType;
        tweenConfig.delay = delay;
        if (self is Transform)
            return Go.to(self, duration, tweenConfig);
        return Go.to((self as UnityEngine.GameObject).transform, duration, tweenConfig);
    }

}
}
