/*
 * A bike store scroll item whose name label is visible only while the item is focused. AddFocus
 * and RemoveFocus set a flag that Update applies on each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class UiRefsStoreBikesScrollItem : ScrollViewWithButtonsScrollItem {

    [SerializeField] protected TextMeshProUGUI BikeNameLbl;
    public int BikeNr = 1;
    /// <summary>
    /// Starts false, so the name stays hidden until the item is focused. A null value would stop
    /// Update from touching the label.
    /// </summary>
    protected bool? _inFocus = false;

    public void Update() {
        if(_inFocus != null) {
            BikeNameLbl.gameObject.SetActive(_inFocus.Value);
        }
    }

    public void AddFocus() {
        _inFocus = true;
    }

    public void RemoveFocus() {
        _inFocus = false;
    }

    protected override void OnShowMe() {
        gameObjectOfMe.SetActive(true);
        _isShown = true;
    }

    protected override void OnHideMe() {
        gameObjectOfMe.SetActive(false);
        _isShown = false;
    }

}
