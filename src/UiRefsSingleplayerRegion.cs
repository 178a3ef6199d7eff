/*
 * Mirrors one region's player data into its panel every frame: the region label, the per-level
 * buttons, the lock overlay and one row per unlock requirement. SetData supplies the region, and
 * until it does, Update changes nothing. The player's counts (Stars, Wins, BeatenGhosts) and the
 * AvailableForUnlock and MovementSpeed values are set from outside and read on each frame. The
 * thresholds and the coin cost come from Config by region number. Showing and hiding only toggle
 * the GameObject and _isShown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class UiRefsSingleplayerRegion : UiRefs {

    [SerializeField] protected GameObject LockedCtn;
    [SerializeField] protected GameObject LockedDetailsCtn;
    [SerializeField] protected Image LockIconImg;
    [SerializeField] protected TextMeshProUGUI CostsLbl;
    [SerializeField] protected GameObject RequiredStarsCtn;
    [SerializeField] protected TextMeshProUGUI RequiredStarsLbl;
    [SerializeField] protected Image RequiredStarsCheckmark;
    [SerializeField] protected GameObject RequiredWinsCtn;
    [SerializeField] protected TextMeshProUGUI RequiredWinsLbl;
    [SerializeField] protected Image RequiredWinsCheckmark;
    [SerializeField] protected GameObject RequiredBeatenGhostsCtn;
    [SerializeField] protected TextMeshProUGUI RequiredBeatenGhostsLbl;
    [SerializeField] protected Image RequiredBeatenGhostsCheckmark;
    [SerializeField] protected TextMeshProUGUI RegionWithNrLbl;
    [SerializeField] protected GameObject ButtonsCtn;
    public UiRefsSingleplayerLevelBtn[] LevelButtons;
    public int RegionNr;

    /// <summary>
    /// Thresholds are re-read from Config on every Update. The matching public player counts stay
    /// null until assigned from outside, and a null count hides its requirement row.
    /// </summary>
    protected int? requiredStars = null;
    [NonSerialized] public int? Stars = null;
    protected int? requiredWins = null;
    [NonSerialized] public int? Wins = null;
    protected int? requiredBeatenGhosts = null;
    [NonSerialized] public int? BeatenGhosts = null;
    protected PlayerData.PlayerRegion playerRegion;

    protected bool locked = true;
    /// <summary>
    /// The unlock details are shown only while the region is locked and this flag is true.
    /// </summary>
    [NonSerialized] public bool AvailableForUnlock = true;
    /// <summary>
    /// Copied into every singleplayer level button on each frame.
    /// </summary>
    [NonSerialized] public float MovementSpeed = 0f;

    public void Update() {
        // With no region set, the panel keeps whatever state it last had.
        if(playerRegion != null) {
            // Set some texts
            if(RegionWithNrLbl != null) RegionWithNrLbl.text = String.Format(Utils.Localize("regionWithNr"), playerRegion.nr);

            // Buttons
            int i = -1;
            // Only SINGLEPLAYER levels take a button slot, so the k-th singleplayer level drives
            // LevelButtons[k]. For example, levels [SINGLEPLAYER, other, SINGLEPLAYER] fill
            // buttons 0 and 1.
            foreach(PlayerData.PlayerLevel playerLevel in playerRegion.levels) {
                if(playerLevel.type == PlayerData.PlayerLevel.LevelType.SINGLEPLAYER) {
                    i++;
                    LevelButtons[i].Locked = playerLevel.locked;
                    LevelButtons[i].Stars = playerLevel.stars;
                    LevelButtons[i].MovementSpeed = MovementSpeed;
                }
            }

            // Locked
            locked = playerRegion.locked;

            // Requirements
            requiredStars = Config.GetRegionRequirements(playerRegion.nr).CollectedStars;
            requiredWins = Config.GetRegionRequirements(playerRegion.nr).MultiplayerWins;
            requiredBeatenGhosts = Config.GetRegionRequirements(playerRegion.nr).BeatenGhosts;
            // The cost text is TMP sprite 0 followed by the coin amount formatted by
            // Utils.formatNumber.
            CostsLbl.text = String.Format("<sprite=0> {0}", Utils.formatNumber(Config.GetRegionRequirements(playerRegion.nr).Coins));

            // Apply requirements
            LockedCtn.SetActive(locked);
            // The lock overlay follows the region's lock state alone, while the details also need
            // AvailableForUnlock.
            LockedDetailsCtn.SetActive(locked && AvailableForUnlock);

            // A row appears only when its threshold is above zero and the player's count is known.
            // The checkmark shows once the count reaches the threshold. For example, Stars 12 with
            // 10 required gives "10 stars (12 / 10)" with the checkmark.
            if(requiredStars != null && Stars != null && requiredStars.HasValue && requiredStars > 0) {
                RequiredStarsCtn.SetActive(requiredStars != null && requiredStars > 0);
                RequiredStarsCheckmark.gameObject.SetActive(Stars != null && requiredStars != null && Stars >= requiredStars);
                RequiredStarsLbl.text = String.Format("{0} {1} ({2} / {3})", requiredStars, Utils.Localize("stars"), Stars, requiredStars);
            } else {
                RequiredStarsCtn.SetActive(false);
            }

            // Same rule as the stars row, applied to multiplayer wins.
            if(requiredWins != null && Wins != null && requiredWins.HasValue && requiredWins > 0) {
                RequiredWinsCtn.SetActive(requiredWins != null && requiredWins > 0);
                RequiredWinsCheckmark.gameObject.SetActive(Wins != null && requiredWins != null && Wins >= requiredWins);
                RequiredWinsLbl.text = String.Format("{0} {1} ({2} / {3})", requiredWins, Utils.Localize("multiplayerWins"), Wins, requiredWins);
            } else {
                RequiredWinsCtn.SetActive(false);
            }

            // Same rule again, labelled with the localized "highscores" text.
            if(requiredBeatenGhosts != null && BeatenGhosts != null && requiredBeatenGhosts.HasValue && requiredBeatenGhosts > 0) {
                RequiredBeatenGhostsCtn.SetActive(requiredBeatenGhosts != null && requiredBeatenGhosts > 0);
                RequiredBeatenGhostsCheckmark.gameObject.SetActive(BeatenGhosts != null && requiredBeatenGhosts != null && BeatenGhosts >= requiredBeatenGhosts);
                RequiredBeatenGhostsLbl.text = String.Format("{0} {1} ({2} / {3})", requiredBeatenGhosts, Utils.Localize("highscores"), BeatenGhosts, requiredBeatenGhosts);
            } else {
                RequiredBeatenGhostsCtn.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Update reads the stored region on every frame, so nothing is drawn before this call.
    /// </summary>
    public void SetData(PlayerData.PlayerRegion playerRegion) {
        this.playerRegion = playerRegion;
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
