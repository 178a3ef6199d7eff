// Stand-in for GoKit (tween library): the Transform shortcuts the scripts call. Not the real library; plain and small.
using UnityEngine;

public static class GoTransformExtensions
{
    // Uniform scale to endValue.
    public static GoTween scaleTo(this Transform self, float duration, float endValue, bool isRelative = false)
    {
        return Go.to(self, duration, new GoTweenConfig().scale(endValue, isRelative));
    }

    // Starts at endValue and moves back to the current local position.
    public static GoTween localPositionFrom(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
    {
        var config = new GoTweenConfig().localPosition(endValue, isRelative);
        config.isFrom = true;
        return Go.to(self, duration, config);
    }
}
