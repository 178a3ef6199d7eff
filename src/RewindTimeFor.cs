/// <summary>
/// What rewinding the time costs the player.
/// </summary>
public enum RewindTimeFor
{
    Free,
    Coins,
    Ads
}
