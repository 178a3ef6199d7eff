using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One level button of a region. UiRefsSingleplayerRegion sets Locked, Stars and MovementSpeed
/// every frame; the button shows the lock or the stars earned, and takes taps only while unlocked
/// and nearly still.
/// </summary>
public class UiRefsSingleplayerLevelBtn : UiRefs
{
    [SerializeField] protected Button Btn;
    [SerializeField] protected GameObject LockedCtn;
    [SerializeField] protected GameObject StarsCtn;
    /// <summary>
    /// One image per star, in order; the first Stars of them show.
    /// </summary>
    [SerializeField] protected Image[] StarImgs;

    [NonSerialized] public bool Locked = true;
    [NonSerialized] public int Stars = 0;
    [NonSerialized] public float MovementSpeed = 0f;

    public void Update()
    {
        LockedCtn.SetActive(Locked);
        StarsCtn.SetActive(!Locked);
        for (int i = 0; i < StarImgs.Length; i++)
        {
            StarImgs[i].gameObject.SetActive(i < Stars);
        }
        // Same speed limit as the main-menu items: a tap while the region still scrolls is no
        // selection.
        Btn.interactable = !Locked && Math.Abs(MovementSpeed) < 2;
    }
}
