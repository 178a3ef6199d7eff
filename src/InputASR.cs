using UnityEngine;

/// <summary>
/// Attack-sustain-release envelope: while On, Value rises from the min to the max over the attack
/// time and then holds; while off, it falls back to the min over the release time. A zero time
/// jumps at once. Update steps by Time.deltaTime, so it follows the fixed step when called from
/// FixedUpdate.
/// </summary>
public class InputASR
{
    public enum Phases
    {
        Off,        // off and at the min
        Attack,     // on and rising
        Sustain,    // on and held at the max
        Release     // off and falling
    }

    public bool On;

    protected float minValue;
    protected float maxValue;
    protected float attackTime;
    protected float releaseTime;

    protected float value;
    protected Phases phase = Phases.Off;

    public float Value
    {
        get
        {
            return value;
        }
    }

    public Phases Phase
    {
        get
        {
            return phase;
        }
    }

    /// <summary>
    /// Starts at the min value.
    /// </summary>
    public InputASR(float minValue, float maxValue, float attackTime, float releaseTime, bool on)
    {
        this.minValue = minValue;
        this.maxValue = maxValue;
        this.attackTime = attackTime;
        this.releaseTime = releaseTime;
        this.On = on;
        this.value = minValue;
    }

    public void Update()
    {
        if (On)
        {
            // The full range takes attackTime, e.g. 0 to 1 over 0.5 s rises 0.04 in a 0.02 s step.
            if (attackTime > 0f)
            {
                value = Mathf.Min(maxValue, value + (maxValue - minValue) * Time.deltaTime / attackTime);
            }
            else
            {
                value = maxValue;
            }
            phase = (value >= maxValue) ? Phases.Sustain : Phases.Attack;
        }
        else
        {
            if (releaseTime > 0f)
            {
                value = Mathf.Max(minValue, value - (maxValue - minValue) * Time.deltaTime / releaseTime);
            }
            else
            {
                value = minValue;
            }
            phase = (value <= minValue) ? Phases.Off : Phases.Release;
        }
    }

    /// <summary>
    /// Restores a recorded state when rewinding.
    /// </summary>
    public void SetPhaseAndValue(Phases phase, float value)
    {
        this.phase = phase;
        this.value = value;
    }
}
