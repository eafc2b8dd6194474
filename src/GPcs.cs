/// <summary>
/// Holds string constants for achievement and leaderboard identifiers, so callers refer to each one
/// by field name instead of repeating the literal text. Because the fields are const, their values
/// are copied into every assembly that uses them, and changing one means rebuilding those callers
/// too.
/// </summary>
public static class GPcs {

    public const string achievement_3 = "ACHIEVEMENT_3_ID";

  
    public const string achievement_4 = "ACHIEVEMENT_4_ID";

   
    public const string achievement_5 = "ACHIEVEMENT_5_ID";

    public const string achievement_6 = "ACHIEVEMENT_6_ID";

    /// <summary>
    /// Each leaderboard value is its field name in upper case followed by _ID.
    /// </summary>
    public const string leaderboard_bridge = "LEADERBOARD_BRIDGE_ID";

    public const string leaderboard_tower = "LEADERBOARD_TOWER_ID";

    public const string leaderboard_moon = "LEADERBOARD_MOON_ID";

    public const string leaderboard_level = "LEADERBOARD_LEVEL_ID";

    public const string leaderboard_island = "LEADERBOARD_ISLAND_ID";

    public const string leaderboard_training_ground = "LEADERBOARD_TRAINING_GROUND_ID";

    public const string leaderboard_mars = "LEADERBOARD_MARS_ID";

    public const string leaderboard_desert = "LEADERBOARD_DESERT_ID";

    public const string leaderboard_lava = "LEADERBOARD_LAVA_ID";

    public const string leaderboard_iceberg = "LEADERBOARD_ICEBERG_ID";

    public const string leaderboard_best_pilots = "LEADERBOARD_BEST_PILOTS_ID";

   
    public const string leaderboard_mountain = "LEADERBOARD_MOUNTAIN_ID";


    /// <summary>
    /// The first two achievement constants come after the leaderboards, so the achievement fields
    /// are split into two groups.
    /// </summary>
    public const string achievement_1 = "ACHIEVEMENT_1_ID";

    
    public const string achievement_2 = "ACHIEVEMENT_2_ID";
}
