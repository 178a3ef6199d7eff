// Stand-in for GoKit (tween library): Go, the tween list the host loop advances. Not the real library; plain and small.
using System.Collections.Generic;

public static class Go
{
    static readonly List<AbstractGoTween> _tweens = new List<AbstractGoTween>();

    // Starts a tween of target's properties over duration seconds of scaled time (unscaled by its update type).
    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        var tween = new GoTween(target, duration, config);
        _tweens.Add(tween);
        return tween;
    }

    // Stops the tween where it is, without completing it.
    public static bool removeTween(AbstractGoTween tween)
    {
        if (tween == null || !_tweens.Remove(tween))
        {
            return false;
        }
        tween._isRemoved = true;
        return true;
    }

    // Stops every tween with this tag, without completing them.
    public static void removeTweenWithTag(string tag)
    {
        foreach (var tween in _tweens.ToArray())
        {
            if (tween.tag == tag)
            {
                removeTween(tween);
            }
        }
    }

    // Stand-in only: the host loop calls this once a frame, after Update, with the scaled and unscaled frame time.
    // Tweens started during this call first move in the next frame. A tween whose target object was
    // destroyed is dropped (GoKit validates targets each tick).
    public static void HostUpdate(float deltaTime, float unscaledDeltaTime)
    {
        foreach (var tween in _tweens.ToArray())
        {
            if (tween._isRemoved)
            {
                continue;
            }
            if (tween.targetIsDestroyed() || tween.update(tween._updateType == GoUpdateType.Update ? deltaTime : unscaledDeltaTime))
            {
                removeTween(tween);
            }
        }
    }
}
