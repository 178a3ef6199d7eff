/*
 * Animates one main-menu scroll item from its focus state and from a MovementSpeed value set from
 * outside. Each frame, a focused item moving slower than 2 shows its title and button after a
 * 0.1-second delay keyed by its name, and any other state hides them. Speeds above 3 swap the
 * button image for a blur container, and any movement widens the item.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiRefsMainMenuScrollItem : ScrollViewWithButtonsScrollItem
{
    [SerializeField] protected TextMeshProUGUI titleLbl;
    [SerializeField] protected Image buttonImg;
    [SerializeField] protected GameObject button;
    [SerializeField] protected GameObject buttonBg;
    [SerializeField] protected GameObject BlurCtn;

    [NonSerialized] public float MovementSpeed;
    
    /// <summary>
    /// Nullable so that null skips the focus handling in Update, though AddFocus and RemoveFocus
    /// only ever set true or false.
    /// </summary>
    protected bool? _inFocus = false;

    public void Update()
    {
        // If we are in focus
        if (_inFocus != null)
        {
            if (_inFocus == true && Math.Abs(MovementSpeed) < 2)
            {
                // Checking for a running delay stops each frame from queuing another show while
                // one is already pending.
                if (!button.activeSelf && !Utils.IsDelayedExecutionRunning(name + "showBtnDelayed"))
                {
                    Utils.ExecuteDelayed(this, () =>
                    {
                        titleLbl.gameObject.SetActive(true);
                        button.SetActive(true);
                        buttonBg.SetActive(true);
                    }, 0.1f, name + "showBtnDelayed");
                }
            }
            else
            {
                Utils.CancelDelayedExecution(name + "showBtnDelayed");
                titleLbl.gameObject.SetActive(false);
                button.SetActive(false);
                buttonBg.SetActive(false);
            }
        }

        // If we are too fast, show blur as background
        if (BlurCtn != null)
        {
            buttonImg.enabled = true;
            BlurCtn.SetActive(false);
            if (Math.Abs(MovementSpeed) > 3)
            {
                buttonImg.enabled = false;
                BlurCtn.SetActive(true);
            }
        }

        // Stretch the item horizontally while it is moving
        var movementSpeed = Math.Abs(MovementSpeed);
        // Below 0.01 nothing stretches; otherwise the x scale grows by speed / 20 every frame. For
        // example, a speed of 4 adds 0.2 per frame, and nothing here shrinks it back.
        if (movementSpeed < 0.01f)
        {
            return;
        }

        Vector3 scale = gameObjectOfMe.transform.localScale;
        gameObjectOfMe.transform.localScale = new Vector3(scale.x +  movementSpeed / 20, scale.y, scale.z);
    }

    public void AddFocus()
    {
        _inFocus = true;
    }

    public void RemoveFocus()
    {
        _inFocus = false;
    }

    protected override void OnShowMe()
    {
        gameObjectOfMe.SetActive(true);
        _isShown = true;
    }

    protected override void OnHideMe()
    {
        gameObjectOfMe.SetActive(false);
        _isShown = false;
    }
}
