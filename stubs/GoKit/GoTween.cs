// Stand-in for GoKit (tween library): AbstractGoTween and GoTween, one tween's clock. Not the real library; plain and small.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class AbstractGoTween
{
    public string tag;

    protected Action<AbstractGoTween> _onComplete;
    internal bool _isRemoved;
    internal GoUpdateType _updateType;

    public void setOnCompleteHandler(Action<AbstractGoTween> onComplete)
    {
        _onComplete = onComplete;
    }

    internal abstract bool targetIsDestroyed();

    // Advances by deltaTime; true once the tween has completed.
    internal abstract bool update(float deltaTime);
}

public class GoTween : AbstractGoTween
{
    readonly object _target;
    readonly float _duration;
    readonly float _delay;
    readonly int _iterations;
    readonly GoLoopType _loopType;
    readonly GoEaseType _easeType;
    readonly bool _isFrom;
    readonly List<AbstractTweenProperty> _properties = new List<AbstractTweenProperty>();

    // Frame times summed in float fall a hair short (50 x 0.02f < 1), so times this close count as reached.
    const float TimeTolerance = 0.0001f;

    bool _isPrepared;
    float _elapsedDelay;
    float _elapsed;

    public GoTween(object target, float duration, GoTweenConfig config)
    {
        _target = target;
        _duration = duration;
        _delay = config.delay;
        _iterations = config.iterations;
        _loopType = config.loopType;
        _easeType = config.easeType;
        _isFrom = config.isFrom;
        _updateType = config.updateType;
        _onComplete = config.onCompleteHandler;
        foreach (var property in config.tweenProperties)
        {
            if (property.validateTarget(target))
            {
                _properties.Add(property);
            }
            else
            {
                Debug.Log("tween failed to validate target: " + property);
            }
        }
    }

    internal override bool targetIsDestroyed()
    {
        return _target is UnityEngine.Object unityObject && unityObject == null;
    }

    internal override bool update(float deltaTime)
    {
        // Start values are read on the first update, as GoKit does (also while a delay runs).
        if (!_isPrepared)
        {
            _isPrepared = true;
            foreach (var property in _properties)
            {
                property.prepareForUse(_isFrom);
            }
        }

        // The delay is scaled time too; what is left of this frame after it runs the tween.
        if (_elapsedDelay < _delay)
        {
            _elapsedDelay += deltaTime;
            if (_elapsedDelay < _delay - TimeTolerance)
            {
                return false;
            }
            deltaTime = Mathf.Max(0f, _elapsedDelay - _delay);
        }

        _elapsed += deltaTime;
        float totalDuration = _duration * _iterations;
        if (_elapsed >= totalDuration - TimeTolerance)
        {
            // The last leg of a PingPong with an even count runs back to the start.
            bool endsAtStart = _loopType == GoLoopType.PingPong && _iterations % 2 == 0;
            tickProperties(endsAtStart ? 0f : 1f);
            if (_onComplete != null)
            {
                _onComplete(this);
            }
            return true;
        }

        int leg = Mathf.FloorToInt(_elapsed / _duration);
        float time = _elapsed - leg * _duration;
        if (_loopType == GoLoopType.PingPong && leg % 2 == 1)
        {
            time = _duration - time;
        }
        tickProperties(GoTweenUtils.ease(_easeType, time / _duration));
        return false;
    }

    void tickProperties(float easedTime)
    {
        foreach (var property in _properties)
        {
            property.tick(easedTime);
        }
    }
}
