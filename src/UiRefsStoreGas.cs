/*
 * A gas store panel that reflects gas capacity upgrades from player data on each frame. SetData
 * must be called before the first Update.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class UiRefsStoreGas : UiRefs {

    [SerializeField] protected GameObject GasRefillCtn;
    [SerializeField] protected GameObject GasRefillBtnCtn;
    [SerializeField] protected GameObject GasUpgrade1Ctn;
    [SerializeField] protected GameObject GasUpgrade1BtnCtn;
    [SerializeField] protected GameObject GasUpgrade2Ctn;
    [SerializeField] protected GameObject GasUpgrade2BtnCtn;
    [NonSerialized] public PlayerData playerData;

    public void Update() {
        // Thresholds: below 10, both upgrades look normal and show their buttons. From 10 to 13,
        // the first upgrade is dimmed to 0.4 alpha and its button hidden. At exactly 14, both
        // upgrades are dimmed and both buttons hidden.
        GasUpgrade1Ctn.GetComponent<CanvasGroup>().alpha = (playerData.gasMaxAmount >= 10) ? 0.4f : 1;
        GasUpgrade1BtnCtn.gameObject.SetActive(playerData.gasMaxAmount < 10);
        GasUpgrade2Ctn.GetComponent<CanvasGroup>().alpha = (playerData.gasMaxAmount == 14) ? 0.4f : 1;
        GasUpgrade2BtnCtn.gameObject.SetActive(playerData.gasMaxAmount < 14);
    }

    public void SetData(PlayerData playerData) {
        this.playerData = playerData;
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
