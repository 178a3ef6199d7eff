/*
 * A splash screen panel with an empty per-frame update. Showing and hiding only toggle its
 * GameObject and the _isShown flag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class UiRefsSplashScreen : UiRefs {

    [SerializeField] protected TextMeshProUGUI someTextTMProLbl;
    [NonSerialized] public float ValueX = 100f;

    public void Update() {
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
