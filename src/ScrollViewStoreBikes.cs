/*
 * Runs a horizontal snapping carousel. While no finger is down, FixedUpdate finds the snap target
 * nearest the content origin and tweens the ScrollRect content onto it. It then scales, fades and
 * focuses each target by its distance from centre. LeanTouch events switch dragging on and off: a
 * finger down cancels the tween, clears the current index and enables horizontal scrolling, and a
 * finger up disables scrolling so the auto-snap takes over. currentSnapTargetIndex, isSnapping and
 * snapTargetSetExternally are shared between these paths and gate each other.
 */
using UnityEngine;
using UnityEngine.UI;
using ArabicSupport;

using Lean;

public class ScrollViewStoreBikes : MonoBehaviour {

	public delegate void OnObjectSnappedDelegate (GameObject snappedObject);
	public delegate void OnScrollStartDelegate ();

	public ScrollRect scrollRect;
	public LayerMask ButtonMask;

	public RectTransform[] snapTargets;
	protected bool isSnapping = false;
	protected bool snapTargetSetExternally = false;

	public Canvas canvas;
	public Camera camera;
	
	public OnObjectSnappedDelegate OnObjectSnapped;
	public OnScrollStartDelegate OnScrollStart;
    
	protected int? currentSnapTargetIndex = null;
	
	protected bool fingerIsDown = false;
	
	protected string tweenTag = "m-scroll-bike";
	
	/// <summary>
	/// Velocity in canvas sizes per second: with a 1000-wide canvas a content velocity of 500 reads
	/// as 0.5, and the setter multiplies back.
	/// </summary>
	public Vector2 normalizedVelocity {
		get {
			return new Vector2(scrollRect.velocity.x / ((RectTransform)canvas.gameObject.transform).rect.width, scrollRect.velocity.y / ((RectTransform)canvas.gameObject.transform).rect.height);
		}

		set {
			value.x *= ((RectTransform)canvas.gameObject.transform).rect.width;
			value.y *= ((RectTransform)canvas.gameObject.transform).rect.height;
			scrollRect.velocity = value;
		}
	}
	
	private void Start () {
		// LeanTouch events are static and fire for any touch, so each handler checks
		// activeInHierarchy; OnDestroy removes them so a destroyed view is not called.
		LeanTouch.OnFingerDown += this.onFingerDown;
		LeanTouch.OnFingerUp += this.onFingerUp;
	}
	
	private void OnDestroy () {
		LeanTouch.OnFingerDown -= this.onFingerDown;
		LeanTouch.OnFingerUp -= this.onFingerUp;
	}
	
	private void FixedUpdate()
	{
		// SNAP!!!
		if (!fingerIsDown && !isSnapping && !snapTargetSetExternally) {
			float minDist = 9999.0f;
			int minDistIndex = 0;
			for (int i = 0; i < snapTargets.Length; i++) {
				// Target local position plus content offset is how far the target sits from the
				// content parent's origin; with content at x -300 and targets at 0, 300, 600 the
				// sums are 300, 0, 300 and index 1 wins.
				if (Vector3.Magnitude(snapTargets[i].localPosition + scrollRect.content.localPosition) < minDist) {
					minDistIndex = i;
					minDist = Vector3.Magnitude(snapTargets[i].localPosition + scrollRect.content.localPosition);
				}
			}
      // Called every fixed step, but _snapTo ignores the index it already holds, so only the first
      // call after release starts a tween.
      _snapTo(minDistIndex);
		}
		
		// Scaling
		for (int i = 0; i < snapTargets.Length; i++) {			
			float distanceToCenter = Mathf.Abs((snapTargets[i].localPosition.x + scrollRect.content.localPosition.x) / ((RectTransform)canvas.gameObject.transform).rect.width);
			// With a 1000-wide canvas, a target 30 units off centre gets d 0.03 and scale 0.919,
			// which is above 0.9, so it gets focus; at 300 units the scale is 0.19 and the alpha
			// clamps to 0.
			float scaleFactor = Mathf.Clamp(1.0f - distanceToCenter * 2.7f, 0.0f, 1.0f);
			snapTargets[i].localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
			
			if (scaleFactor > 0.9f)
			{
				// SendMessage's default options require a receiver, so each target needs a
				// component with AddFocus and RemoveFocus, and also a CanvasGroup for the alpha
				// step.
				snapTargets[i].gameObject.SendMessage("AddFocus");
			}
			else {
				snapTargets[i].gameObject.SendMessage("RemoveFocus");
			}
			
			// Alpha
			float alpha = Mathf.Clamp(1.0f - distanceToCenter * 4.0f, 0.0f, 1.0f);
			snapTargets[i].GetComponent<CanvasGroup>().alpha = alpha;
		}
	}
  public void snapTo(int snapTargetIndex) {
    // The flag stops FixedUpdate's nearest-target snap from overriding this choice; _snapTo clears
    // it when it starts a tween, and a finger down clears it otherwise.
    snapTargetSetExternally = true;
    _snapTo(snapTargetIndex);
  }
	protected void _snapTo(int snapTargetIndex)
	{
	    if (snapTargetIndex != currentSnapTargetIndex)
		{
			currentSnapTargetIndex = snapTargetIndex;
			
			Vector3 p = snapTargets[snapTargetIndex].localPosition;
			GameObject snappedObject = snapTargets[snapTargetIndex].gameObject;

			Go.removeTweenWithTag(tweenTag);
			// Moving the content to -p.x puts the target's x at the content parent's origin, with
			// y forced to 0; removing the tagged tween first keeps two snaps from fighting.
			GoTweenConfig config = new GoTweenConfig().localPosition(new Vector3(-p.x, 0, 0), false);
			config.easeType = GoEaseType.QuadOut;
			var tween = Go.to(scrollRect.content, 0.2f, config);
			tween.tag = tweenTag;
			tween.setOnCompleteHandler ((AbstractGoTween tw) => {
				// isSnapping stays true for the 0.2 s tween, which blocks FixedUpdate from picking
				// another target mid-flight; OnObjectSnapped fires when the tween starts, not when
				// it ends.
				isSnapping = false;
			});
			isSnapping = true;
			snapTargetSetExternally = false;
			
			if (OnObjectSnapped != null) {
				OnObjectSnapped(snappedObject);
			}
		}
	}
	
	protected void onFingerDown(LeanFinger finger) {
		if (this.gameObject.activeInHierarchy) {
				
			snapTargetSetExternally = false;
			// Clearing the index lets the next release re-snap even to the same target, since the
			// drag moved the content away.
			currentSnapTargetIndex = null;

			Go.removeTweenWithTag(tweenTag);
			fingerIsDown = true;
			isSnapping = false;
			scrollRect.horizontal = true;
			
			if (OnScrollStart != null) {
				OnScrollStart();
			}
		}
	}
	
	
	protected void onFingerUp(LeanFinger finger)
	{
		if (this.gameObject.activeInHierarchy) {
			fingerIsDown = false;
			// Turning horizontal off stops the ScrollRect taking drags, leaving only the snap
			// tween to move the content.
			scrollRect.horizontal = false;
		}
	}
}
