// Stand-in for GoKit (tween library): GoTweenConfig, GoEaseType and GoLoopType. Not the real library; plain and small.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum GoEaseType
{
    Linear,
    QuadIn,
    QuadOut,
    QuadInOut
}

// A time-scale independent tween runs on the frame's unscaled time, also while Time.timeScale is 0.
public enum GoUpdateType
{
    Update,
    TimeScaleIndependentUpdate
}

public enum GoLoopType
{
    RestartFromBeginning,
    PingPong
}

public class GoTweenConfig
{
    public readonly List<AbstractTweenProperty> tweenProperties = new List<AbstractTweenProperty>();

    public float delay;
    public int iterations = 1;
    public GoLoopType loopType = GoLoopType.RestartFromBeginning;
    public GoEaseType easeType = GoEaseType.Linear;
    public GoUpdateType updateType = GoUpdateType.Update;
    // A from-tween starts at the given values and ends at the current ones.
    public bool isFrom;
    public Action<AbstractGoTween> onCompleteHandler;

    public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false)
    {
        return addTweenProperty(new Vector3TweenProperty("localPosition", endValue, isRelative));
    }

    // Euler angles; an absolute target turns the shortest way on each axis.
    public GoTweenConfig localRotation(Vector3 endValue, bool isRelative = false)
    {
        return addTweenProperty(new RotationTweenProperty(endValue, isRelative));
    }

    // Uniform scale: x, y and z go to the same value.
    public GoTweenConfig scale(float endValue, bool isRelative = false)
    {
        return addTweenProperty(new Vector3TweenProperty("localScale", new Vector3(endValue, endValue, endValue), isRelative));
    }

    public GoTweenConfig anchoredPosition(Vector2 endValue, bool isRelative = false)
    {
        return addTweenProperty(new Vector2TweenProperty("anchoredPosition", endValue, isRelative));
    }

    public GoTweenConfig anchorMin(Vector2 endValue, bool isRelative = false)
    {
        return addTweenProperty(new Vector2TweenProperty("anchorMin", endValue, isRelative));
    }

    public GoTweenConfig anchorMax(Vector2 endValue, bool isRelative = false)
    {
        return addTweenProperty(new Vector2TweenProperty("anchorMax", endValue, isRelative));
    }

    public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false)
    {
        return addTweenProperty(new ColorTweenProperty(propertyName, endValue, isRelative));
    }

    public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false)
    {
        return addTweenProperty(new FloatTweenProperty(propertyName, endValue, isRelative));
    }

    public GoTweenConfig addTweenProperty(AbstractTweenProperty tweenProp)
    {
        tweenProperties.Add(tweenProp);
        return this;
    }

    public GoTweenConfig setDelay(float seconds)
    {
        delay = seconds;
        return this;
    }

    public GoTweenConfig setEaseType(GoEaseType easeType)
    {
        this.easeType = easeType;
        return this;
    }

    public GoTweenConfig setUpdateType(GoUpdateType updateType)
    {
        this.updateType = updateType;
        return this;
    }

    public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete)
    {
        onCompleteHandler = onComplete;
        return this;
    }
}
