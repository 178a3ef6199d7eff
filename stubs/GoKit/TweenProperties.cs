// Stand-in for GoKit (tween library): the tween properties, read and written by name. Not the real library; plain and small.
using UnityEngine;

public abstract class AbstractTweenProperty
{
    protected readonly bool _isRelative;

    protected AbstractTweenProperty(bool isRelative)
    {
        _isRelative = isRelative;
    }

    // Binds to the target; false when the target has no such property.
    internal abstract bool validateTarget(object target);

    // Reads the current value as the start (or, for a from-tween, as the end).
    internal abstract void prepareForUse(bool isFrom);

    // Writes the value easedTime (0 = start, 1 = end) of the way.
    internal abstract void tick(float easedTime);
}

// A property of type T found by name; subclasses give T's arithmetic.
public abstract class NamedTweenProperty<T> : AbstractTweenProperty
{
    public readonly string propertyName;
    readonly T _endValue;
    GoTweenUtils.Accessor _accessor;
    T _startValue;
    T _diffValue;

    protected NamedTweenProperty(string propertyName, T endValue, bool isRelative) : base(isRelative)
    {
        this.propertyName = propertyName;
        _endValue = endValue;
    }

    protected abstract T add(T a, T b);
    protected abstract T subtract(T a, T b);
    protected abstract T scale(T a, float factor);

    internal override bool validateTarget(object target)
    {
        _accessor = GoTweenUtils.accessorForProperty(target, propertyName);
        return _accessor != null;
    }

    internal override void prepareForUse(bool isFrom)
    {
        T current = (T)_accessor.get();
        if (isFrom)
        {
            _startValue = _endValue;
            _diffValue = subtract(current, _endValue);
        }
        else
        {
            _startValue = current;
            _diffValue = _isRelative ? _endValue : subtract(_endValue, current);
        }
    }

    /// <summary>
    /// This stub's tick gets a fraction already eased by the tween (0 at the start, 1 at the end)
    /// and only blends start and change; GoKit's properties instead get the elapsed time and apply
    /// the ease curve themselves.
    /// </summary>
    internal override void tick(float easedTime)
    {
        _accessor.set(add(_startValue, scale(_diffValue, easedTime)));
    }
}

public sealed class FloatTweenProperty : NamedTweenProperty<float>
{
    public FloatTweenProperty(string propertyName, float endValue, bool isRelative = false) : base(propertyName, endValue, isRelative) { }
    protected override float add(float a, float b) { return a + b; }
    protected override float subtract(float a, float b) { return a - b; }
    protected override float scale(float a, float factor) { return a * factor; }
}

// Whole numbers: the eased change is rounded.
public sealed class IntTweenProperty : NamedTweenProperty<int>
{
    public IntTweenProperty(string propertyName, int endValue, bool isRelative = false) : base(propertyName, endValue, isRelative) { }
    protected override int add(int a, int b) { return a + b; }
    protected override int subtract(int a, int b) { return a - b; }
    protected override int scale(int a, float factor) { return Mathf.RoundToInt(a * factor); }
}

public sealed class ColorTweenProperty : NamedTweenProperty<Color>
{
    public ColorTweenProperty(string propertyName, Color endValue, bool isRelative = false) : base(propertyName, endValue, isRelative) { }
    protected override Color add(Color a, Color b) { return a + b; }
    protected override Color subtract(Color a, Color b) { return a - b; }
    protected override Color scale(Color a, float factor) { return a * factor; }
}

public sealed class Vector2TweenProperty : NamedTweenProperty<Vector2>
{
    public Vector2TweenProperty(string propertyName, Vector2 endValue, bool isRelative = false) : base(propertyName, endValue, isRelative) { }
    protected override Vector2 add(Vector2 a, Vector2 b) { return a + b; }
    protected override Vector2 subtract(Vector2 a, Vector2 b) { return a - b; }
    protected override Vector2 scale(Vector2 a, float factor) { return a * factor; }
}

public sealed class Vector3TweenProperty : NamedTweenProperty<Vector3>
{
    public Vector3TweenProperty(string propertyName, Vector3 endValue, bool isRelative = false) : base(propertyName, endValue, isRelative) { }
    protected override Vector3 add(Vector3 a, Vector3 b) { return a + b; }
    protected override Vector3 subtract(Vector3 a, Vector3 b) { return a - b; }
    protected override Vector3 scale(Vector3 a, float factor) { return a * factor; }
}

// A Transform's local euler angles. An absolute target turns the shortest way (Mathf.DeltaAngle) on each
// axis; a relative one turns by the given angles.
public sealed class RotationTweenProperty : AbstractTweenProperty
{
    readonly Vector3 _endValue;
    Transform _target;
    Vector3 _startValue;
    Vector3 _diffValue;

    public RotationTweenProperty(Vector3 endValue, bool isRelative = false) : base(isRelative)
    {
        _endValue = endValue;
    }

    internal override bool validateTarget(object target)
    {
        _target = target as Transform;
        return _target != null;
    }

    internal override void prepareForUse(bool isFrom)
    {
        Vector3 current = _target.localEulerAngles;
        Vector3 from = isFrom ? _endValue : current;
        Vector3 to = isFrom ? current : _endValue;
        _startValue = from;
        if (_isRelative && !isFrom)
        {
            _diffValue = _endValue;
        }
        else
        {
            _diffValue = new Vector3(Mathf.DeltaAngle(from.x, to.x), Mathf.DeltaAngle(from.y, to.y), Mathf.DeltaAngle(from.z, to.z));
        }
    }

    internal override void tick(float easedTime)
    {
        _target.localEulerAngles = _startValue + _diffValue * easedTime;
    }
}
