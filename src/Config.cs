using UnityEngine;

/// <summary>
/// The game's settings.
/// </summary>
public static class Config
{
    // Stunt rewards, as fractions of a full booster tank (1).
    public const float STUNT_REWARD_WHEELY_BOOST = 0.1f;
    public const float STUNT_REWARD_FRONTFLIP_BOOST = 0.25f;
    public const float STUNT_REWARD_BACKFLIP_BOOST = 0.2f;

    /// <summary>
    /// This free build is not premium; nothing turns it on.
    /// </summary>
    public const bool IS_PREMIUM = false;

    /// <summary>
    /// Shows the debug overlay. Off; a debug build may switch it on.
    /// </summary>
    public static bool DEBUG = false;

    // In-game button backgrounds.
    public static readonly Color32 COLOR_IN_GAME_BTN_DEFAULT = new Color32(255, 255, 255, 100);
    public static readonly Color32 COLOR_IN_GAME_BTN_HIGHLIGHTED = new Color32(255, 210, 60, 200);
    public static readonly Color32 COLOR_IN_GAME_BTN_BOOST_HIGHLIGHTED = new Color32(255, 90, 30, 220);

    /// <summary>
    /// What unlocks a region.
    /// </summary>
    public class RegionRequirements
    {
        public int CollectedStars;
        public int MultiplayerWins;
        public int BeatenGhosts;
        public int Coins;

        public RegionRequirements(int collectedStars, int multiplayerWins, int beatenGhosts, int coins)
        {
            CollectedStars = collectedStars;
            MultiplayerWins = multiplayerWins;
            BeatenGhosts = beatenGhosts;
            Coins = coins;
        }
    }

    // One entry a region, region 1 first; region 1 is open from the start.
    private static readonly RegionRequirements[] REGION_REQUIREMENTS = new RegionRequirements[]
    {
        new RegionRequirements(0, 0, 0, 0),
        new RegionRequirements(15, 0, 0, 2500),
        new RegionRequirements(35, 3, 2, 5000),
        new RegionRequirements(60, 6, 5, 10000),
        new RegionRequirements(90, 10, 10, 20000)
    };

    /// <summary>
    /// regionNr is 1-based; a number outside the table throws.
    /// </summary>
    public static RegionRequirements GetRegionRequirements(int regionNr)
    {
        return REGION_REQUIREMENTS[regionNr - 1];
    }
}
