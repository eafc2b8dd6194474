/// <summary>
/// Trail ids, which are also the numbers of their unlock keys (ArmoryManager.mtUnl + id). The start
/// trail is 0.
/// </summary>
public class MagicTrailShop
{
    public enum TrailType
    {
        RocketTrailMagicBonus = 1
    }
}
