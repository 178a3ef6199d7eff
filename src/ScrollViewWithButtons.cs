/*
 * Runs a horizontal carousel of buttons with snapping, scaling, focus and selection. FixedUpdate
 * snaps to the nearest selectable target and scales, focuses and optionally fades the targets.
 * Update measures the content's own velocity, can deactivate items far outside the view, and
 * handles the arrow and Return keys. LeanTouch down, up and tap handlers react only to touches
 * over this view's descendants, and a tap selects a button only when it lands on the same
 * ButtonMask object the finger went down on. Every selection path reports through onButtonSelected
 * or the highlight delegates, and all of them share currentSnapTargetIndex with the snapping code.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using ArabicSupport;

using Lean;

public class ScrollViewWithButtons : MonoBehaviour
{
  
  public delegate void OnButtonSelected (GameObject button);
  public ScrollRect scrollRect;
  public LayerMask ButtonMask;

	public RectTransform[] snapTargets;
  protected bool isSnapping = false;
  protected bool snapTargetSetExternally = false;
	public bool enableSnapping = true;
	public bool enableScaling = true;
  public bool enableAlphaFade = false;
  public bool enableAutoHide = false;

  public Canvas canvas;
  public Camera camera;

  public OnButtonSelected onButtonSelected;

  [NonSerialized]
  public bool EnableKeyControls = true;
  
  protected bool fingerIsDown = false;

  /// <summary>
  /// Content position from the previous Update; it is null until the first frame, so that frame
  /// reports zero velocity instead of a jump.
  /// </summary>
  protected Vector3? _lastPos;

  protected Vector3 _calculatedVelocity;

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

  /// <summary>
  /// Divides the velocity measured in Update by the canvas size, giving canvas widths and heights
  /// per second.
  /// </summary>
  public Vector3 normalizedVelocitySelfCalculated {
    get {
      return new Vector2(_calculatedVelocity.x / ((RectTransform)canvas.gameObject.transform).rect.width, _calculatedVelocity.y / ((RectTransform)canvas.gameObject.transform).rect.height);
    }
    private set {
    }
  }

  public delegate void OnObjectSnappedDelegate (GameObject snappedObject);
  public OnObjectSnappedDelegate OnObjectSnapped;
  
  public delegate void OnScrollStartDelegate ();
  public OnScrollStartDelegate OnScrollStart;
  
  public delegate void OnHighlightItemDelegate (GameObject item);
  public OnHighlightItemDelegate OnAddHighlightToItem;
  public OnHighlightItemDelegate OnRemoveHighlightFromItem;
  


  protected int? currentSnapTargetIndex = null;
  
  protected string tweenTag = "m-scroll";

  protected GameObject lastFingerDownOnObject = null;

  /// <summary>
  /// Each target's activeSelf, captured on the first Update with auto-hide on and restored when the
  /// target comes back into range.
  /// </summary>
  protected List<bool> _initialElementActiveStates = null;

  private void Start ()
  {
    LeanTouch.OnFingerTap += this.onFingerTap;
    LeanTouch.OnFingerDown += this.onFingerDown;
    LeanTouch.OnFingerUp += this.onFingerUp;
  }

  private void OnDestroy ()
  {
    LeanTouch.OnFingerTap -= this.onFingerTap;
    LeanTouch.OnFingerDown -= this.onFingerDown;
    LeanTouch.OnFingerUp -= this.onFingerUp;
  }
	
	private void FixedUpdate()
	{
		// SNAP!!!
		if (enableSnapping && !fingerIsDown && !isSnapping && !snapTargetSetExternally) {
			float minDist = 9999.0f;
			// Staying at -1 means no selectable target was found, or every one was 9999 or more
			// away, and then no snap is attempted.
			int minDistIndex = -1;
			for (int i = 0; i < snapTargets.Length; i++) {
				// Targets without a ScrollViewWithButtonsScrollItem count as selectable.
				if (snapTargets[i].gameObject.GetComponent<ScrollViewWithButtonsScrollItem>() == null || snapTargets[i].gameObject.GetComponent<ScrollViewWithButtonsScrollItem>().selectable) {
					if (Vector3.Magnitude(snapTargets[i].localPosition + scrollRect.content.localPosition) < minDist) {
						minDistIndex = i;
						minDist = Vector3.Magnitude(snapTargets[i].localPosition + scrollRect.content.localPosition);
					}
				}
			}
      if (minDistIndex >= 0)
        _snapTo(minDistIndex);
		}
		
		// Scaling
		if (enableScaling) {
			for (int i = 0; i < snapTargets.Length; i++) {			
				float distanceToCenter = Mathf.Abs((snapTargets[i].localPosition.x + scrollRect.content.localPosition.x) / ((RectTransform)canvas.gameObject.transform).rect.width);
				// Unclamped: with a 1000-wide canvas a target 200 units off centre gets d 0.2 and
				// scale 0.86, below 0.9, so it loses focus; keeping focus needs less than about
				// 143 units.
				float scaleFactor = 1.0f - distanceToCenter * 0.7f;
				snapTargets[i].localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
				
				if (scaleFactor > 0.9f)
				{
					// Inactive targets, such as those auto-hidden in Update, get no focus
					// messages.
					if (snapTargets[i].gameObject.activeInHierarchy) {
						snapTargets[i].gameObject.SendMessage("AddFocus");
					}
				}
				else if (snapTargets[i].gameObject.activeInHierarchy) {
					snapTargets[i].gameObject.SendMessage("RemoveFocus");
				}
				
				// Alpha
        if (enableAlphaFade) {
          // Falls linearly with distance, for example 0.4 at half a canvas width.
          float alpha = 1.0f - distanceToCenter * 1.2f;
          snapTargets[i].GetComponent<CanvasGroup>().alpha = alpha;
        }
			}
		}
	}

  public void Update() {
    // Calculate the velocity
    if (!_lastPos.HasValue) {
      _lastPos = scrollRect.content.transform.localPosition;
    }
    // Displacement per frame over deltaTime: 10 units moved in a 0.02 s frame gives 500 units per
    // second.
    _calculatedVelocity = (scrollRect.content.transform.localPosition - _lastPos.Value) / Time.deltaTime;
    _lastPos = scrollRect.content.transform.localPosition;

    // Hiding those that are too far away from the scrollview
    if (enableAutoHide) {
      if (_initialElementActiveStates == null) {
        _initialElementActiveStates = new List<bool>();
        for (int i = 0; i < snapTargets.Length; i++) {
          _initialElementActiveStates.Add(snapTargets[i].gameObject.activeSelf);
        }
      }
      
      Rect backRect = new Rect();
      // Widens this view's rect by 400 local units on each side horizontally, so a rect spanning x
      // -500 to 500 becomes -900 to 900, then converts the corners to world space to compare them
      // with world-space target centres.
      Vector2 backMin = ((RectTransform)this.transform).rect.min - new Vector2(400.0f, 0.0f);
      Vector2 backMax = ((RectTransform)this.transform).rect.max + new Vector2(400.0f, 0.0f);
      backRect.min = this.gameObject.transform.TransformPoint(new Vector3(backMin.x, backMin.y, 0.0f));
      backRect.max = this.gameObject.transform.TransformPoint(new Vector3(backMax.x, backMax.y, 0.0f));
      for (int i = 0; i < snapTargets.Length; i++) {
        RectTransform snapTarget = snapTargets[i];
        if (backRect.Contains(((RectTransform)snapTarget).TransformPoint(new Vector3(snapTarget.rect.center.x, snapTarget.rect.center.y, 0.0f)))) {
          // Inside the band a target returns to its captured state, so items that started inactive
          // stay hidden; outside it is deactivated, which also stops the arrow keys from stepping
          // into it.
          snapTarget.gameObject.SetActive(_initialElementActiveStates[i]);
        }
        else {
          snapTarget.gameObject.SetActive(false);
        }
      }
    }

    if (EnableKeyControls && this.gameObject.activeInHierarchy) {
      // Left and Right step only into an active neighbour. With no current item, Left snaps to the
      // first and Right to the second (the first if there is only one).
      if (Input.GetKeyDown(KeyCode.LeftArrow) && snapTargets.Length > 0) {
        if (currentSnapTargetIndex == null) {
          _snapTo(0);
        }
        else if (currentSnapTargetIndex.Value > 0 && snapTargets[currentSnapTargetIndex.Value - 1].gameObject.activeInHierarchy) {
          _snapTo(currentSnapTargetIndex.Value - 1);
        }
      }
      if (Input.GetKeyDown(KeyCode.RightArrow) && snapTargets.Length > 0) {
        if (currentSnapTargetIndex == null) {
          _snapTo(Mathf.Min(1, snapTargets.Length - 1));
        }
        else if (currentSnapTargetIndex.Value < snapTargets.Length - 1 && snapTargets[currentSnapTargetIndex.Value + 1].gameObject.activeInHierarchy) {
          _snapTo(currentSnapTargetIndex.Value + 1);
        }
      }
      if (Input.GetKeyDown(KeyCode.Return) && snapTargets.Length > 0) {
        if (currentSnapTargetIndex != null) {
          // GetComponentInChildren also checks the target itself; the selectable check then runs
          // on the found button's own object.
          var selectedButton = snapTargets[currentSnapTargetIndex.Value].gameObject.GetComponentInChildren<Button>();
          if (selectedButton != null) {
            if (onButtonSelected != null) {
              if (selectedButton.gameObject.GetComponent<ScrollViewWithButtonsScrollItem>() == null || selectedButton.gameObject.GetComponent<ScrollViewWithButtonsScrollItem>().selectable) {
                onButtonSelected(selectedButton.gameObject);
              }
            }
          }
        }
      }
    }

  }
  
  public void clickOn(int snapTargetIndex)
  {
    // Calls onButtonSelected directly, with no snap, selectable check or highlight change.
    if (snapTargets != null && snapTargets.Length > snapTargetIndex) {
      onButtonSelected(snapTargets[snapTargetIndex].gameObject);
    }
  }

  public void snapTo(int snapTargetIndex) {
    // _snapTo here never clears this flag, so the nearest-target snap stays off until a finger
    // goes down inside this view.
    snapTargetSetExternally = true;
    _snapTo(snapTargetIndex);
  }

  protected Vector3 Transform2DPivotFromTo (Transform from, Transform to) {
    RectTransform fromRect = (RectTransform) from;
    RectTransform toRect = (RectTransform) to;
    // Returns from's world pivot expressed in to's local space; both must be RectTransforms or the
    // casts throw.
    return toRect.InverseTransformPoint(fromRect.position);
  }

	protected void _snapTo(int snapTargetIndex)
	{
    if (snapTargetIndex != currentSnapTargetIndex)
		{
			currentSnapTargetIndex = snapTargetIndex;
			
			GameObject snappedObject = snapTargets[snapTargetIndex].gameObject;

      // position of the snap target with respect to this scroll view
      Vector3 p = Transform2DPivotFromTo(snapTargets[snapTargetIndex].gameObject.transform, this.gameObject.transform);

      // position of the pivot transform with respect to the parent
      Transform pivot = this.gameObject.transform.Find("Pivot");
      if (pivot != null) {
        // With a child named Pivot, subtracting its local position makes the tween bring the
        // target to that child instead of to this view's origin.
        p -= pivot.localPosition;
      }
      
      // Cancelling the running tagged tween first keeps an old snap from fighting the new one.
      Go.removeTweenWithTag(tweenTag);
			GoTweenConfig config = new GoTweenConfig().localPosition(new Vector3(-p.x, 0, 0), true); // snap to pivot of the button and not the button itself
			config.easeType = GoEaseType.QuadOut;
			var tween = Go.to(scrollRect.content, 0.2f, config);
			tween.tag = tweenTag;
			tween.setOnCompleteHandler ((AbstractGoTween tw) => {
				isSnapping = false;
			});
			// isSnapping blocks FixedUpdate's auto-snap and onFingerTap's selection until the 0.2
			// s tween completes.
			isSnapping = true;
			
			if (OnObjectSnapped != null) {
				OnObjectSnapped(snappedObject);
			}
			
      if (OnRemoveHighlightFromItem != null) {
        // Every other target is told to drop its highlight before the snapped one is told to take
        // it.
        foreach (RectTransform target in snapTargets) {
          if (target.gameObject != snappedObject.gameObject) {
            OnRemoveHighlightFromItem(target.gameObject);
          }
        }
      }
      if (OnAddHighlightToItem != null) {
        OnAddHighlightToItem(snappedObject.gameObject);
      }
      
		}
	}
	
	protected void onFingerDown(LeanFinger finger) {
		if (this.gameObject.activeInHierarchy) {
			
			// This lookup uses int.MaxValue as its mask and only decides whether the touch is
			// inside this view; the ButtonMask lookup below records the button the later tap must
			// match.
			GameObject fingerOnObject = Utils.GetFirstUiAtPos(finger.ScreenPosition, int.MaxValue , true);
			

			if (fingerOnObject != null && fingerOnObject.transform.IsChildOf(this.transform)) {
				
					lastFingerDownOnObject = Utils.GetFirstUiAtPos(finger.ScreenPosition, ButtonMask, true);
					
					snapTargetSetExternally = false;
					// Cleared even with snapping off, so after any touch in the view the arrow
					// keys restart from the no-current-item case.
					currentSnapTargetIndex = null;
        	if (enableSnapping) {
        		snapTargetSetExternally = false;
        		
        		Go.removeTweenWithTag(tweenTag);
						fingerIsDown = true;
						isSnapping = false;
						scrollRect.horizontal = true;
					
						if (OnScrollStart != null) {
							OnScrollStart();
						}
					}
			}
		}
	}
	
	protected void onFingerUp(LeanFinger finger)
	{
		if (this.gameObject.activeInHierarchy && enableSnapping) {
			// Only a finger down inside this view sets fingerIsDown, so touches that began
			// elsewhere do not switch scrolling off.
			if (fingerIsDown) {
				fingerIsDown = false;
				scrollRect.horizontal = false;
			}
		}
	}
	
	protected void onFingerTap(LeanFinger finger) {
		if (this.gameObject.activeInHierarchy) {
			
			GameObject fingerUpGO = Utils.GetFirstUiAtPos(finger.ScreenPosition, ButtonMask, true);

			// Requiring the same object as the finger-down hit means a drag that ends over another
			// button does not select it.
			if (fingerUpGO != null && fingerUpGO == lastFingerDownOnObject && fingerUpGO.transform.IsChildOf(this.transform)) {
				
				lastFingerDownOnObject = null;
							
				// A hit on an object named hitarea, in any letter case, is redirected to its
				// parent, so the parent counts as the button and is matched against snapTargets.
				if (fingerUpGO.name.ToLower() == "hitarea" && fingerUpGO.transform.parent != null) {
					if (fingerUpGO.transform.parent.gameObject != null) {
						fingerUpGO = fingerUpGO.transform.parent.gameObject;
					}
				}
					
				if (onButtonSelected != null) {
					// Taps made during a snap tween are ignored.
					if (!isSnapping) {
						if (fingerUpGO.GetComponent<ScrollViewWithButtonsScrollItem>() == null || fingerUpGO.GetComponent<ScrollViewWithButtonsScrollItem>().selectable) {
							onButtonSelected(fingerUpGO);

							// Assigning current snap target
							if (snapTargets.Length > 0) {
								for (int i = 0; i < snapTargets.Length; i++) {
									if (fingerUpGO == snapTargets[i].gameObject) {
										// Records the tapped target as current without tweening to
										// it, so the arrow keys step from here; a tap on something
										// that is not a target leaves the index null, as the
										// finger down left it.
										currentSnapTargetIndex = i;
										break;
									}
								}
							}

							if (OnRemoveHighlightFromItem != null) {
						        foreach (RectTransform target in snapTargets) {
						          if (target.gameObject != fingerUpGO.gameObject) {
						            OnRemoveHighlightFromItem(target.gameObject);
						          }
						        }
						    }
						    if (OnAddHighlightToItem != null) {
						        OnAddHighlightToItem(fingerUpGO.gameObject);
						    }
						} 
					}
				}
			}
		}
	}
}
