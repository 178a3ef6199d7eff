/*
 * Slides three layers horizontally, all driven by one shared Position from 0 to 1, so each layer
 * keeps covering this object's rect. On the first Update it measures each layer's limits and
 * derives the starting Position from back's current x. After that, while Autopan is on, Position
 * advances over PanDuration seconds, slows near each end and bounces back. Each frame every
 * layer's x is placed within its own limits, so wider layers travel farther.
 */
using System;
using UnityEngine;

public class ParallaxBackground : MonoBehaviour {

    public GameObject back;
    public GameObject middle;
    public GameObject front;

    [NonSerialized]
    public bool Autopan = true;
    [NonSerialized]
    public float PanDuration = 30;

    [NonSerialized]
    public float Position = 0;

    protected bool _initialized = false;

    protected float _panDirection = 1;
    protected float _panScale = 1;

    protected Limit _backLimit;
    protected Limit _middleLimit;
    protected Limit _frontLimit;
    
    void Update () {
	    if (!_initialized) {
			_initialized = true;

            _backLimit = calcLimit(back);
            _middleLimit = calcLimit(middle);
            _frontLimit = calcLimit(front);

            // Inverts setPos's mapping so back does not jump on the first frame; an x halfway
            // between min and max gives Position 0.5.
            Position = 1 - ((back.transform.localPosition.x - _backLimit.min) / (_backLimit.max - _backLimit.min));
	    }

        if (Autopan) {
			Position += ((Time.deltaTime / PanDuration) * _panDirection) * _panScale;

			float margin = 0.1f;
			// Within 0.1 of either end, speed scales by the distance to that end. For example,
			// Position 0.05 gives scale 0.5, floored at PanDuration/500 (0.06 for 30 s) so the pan
			// never stalls.
			if (Position < margin || Position > 1 - margin) {
				float m = Position > 0.9f ? 1 - Position : Position;
				_panScale = Math.Max(PanDuration / 500, m / margin);
			} else {
				_panScale = 1;
			}

			// Overshoot is clamped and the direction flipped, bouncing between the ends.
			if (Position > 1) {
				_panDirection = -_panDirection;
				Position = 1;
			}
			if (Position < 0) {
				_panDirection = -_panDirection;
				Position = 0;
			}
        }

        setPos(back, _backLimit, Position);
        setPos(middle, _middleLimit, Position);
        setPos(front, _frontLimit, Position);
	}

    protected Limit calcLimit(GameObject gameObject) {
        Limit limit = new Limit();

        Rect parent = Transform2DRectFromTo(null, this.gameObject, gameObject.transform.parent.gameObject);
        Rect child = Transform2DRectFromTo(null, gameObject, gameObject.transform.parent.gameObject);
        // min shifts the layer left until its right edge meets this object's right edge; max
        // shifts it right until the left edges meet.
        limit.min = gameObject.transform.localPosition.x - (child.max.x - parent.max.x);
        limit.max = gameObject.transform.localPosition.x + (parent.min.x - child.min.x);

        return limit;
    }

    protected void setPos(GameObject gameObject, Limit limit, float position) {
        Vector3 vec = gameObject.transform.localPosition;
        // Position 1 maps to min and Position 0 maps to max.
        vec.x = limit.min + (limit.max - limit.min) * (1 - position);
        gameObject.transform.localPosition = vec;
    }

    /// <summary>
    /// Maps the corners of rect, or of from's own rect when null, from from's space into to's local
    /// space.
    /// </summary>
    public static Rect Transform2DRectFromTo(Rect? rect, GameObject from, GameObject to) {
        var rtFrom = from.transform as RectTransform;
        var rtTo = to.transform as RectTransform;

        Rect result = new Rect();
        if (rect == null) {
            result.min = rtTo.InverseTransformPoint(from.transform.TransformPoint(rtFrom.rect.min));
            result.max = rtTo.InverseTransformPoint(from.transform.TransformPoint(rtFrom.rect.max));
        } else {
            result.min = rtTo.InverseTransformPoint(from.transform.TransformPoint(((Rect)rect).min));
            result.max = rtTo.InverseTransformPoint(from.transform.TransformPoint(((Rect)rect).max));
        }
        return result;
    }

    /// <summary>
    /// Range of a layer's local x.
    /// </summary>
    protected struct Limit {
        public float min;
        public float max;
    }
} // ParallaxBackground
