/*
 * Static string constants naming achievement and leaderboard identifiers, so callers refer to them
 * by member name instead of repeating literal strings. Of the 45 constants, 43 are achievements
 * and two are leaderboards. Because each member is const, its value is compiled into every caller
 * that reads it, so changing a value only takes effect in callers that are rebuilt. Members follow
 * no alphabetical or tier order, so code must not rely on their declaration order.
 */
#region -------------------- GPGSIds --------------------
/// <summary>
/// Static and holding only constants, so it is never instantiated and has no state to set up before
/// use.
/// </summary>
public static class GPGSIds
{
	/// <summary>
	/// Tiered achievements use suffixes i to v: crash master, smash up and vandal have five tiers,
	/// while jolly jumper, military operation and ice cream lover have three, with tiers spread
	/// across the list.
	/// </summary>
	public const string achievement_crash_master_ii = "ACHIEVEMENT_CRASH_MASTER_II_ID";
	public const string achievement_sky_high = "ACHIEVEMENT_SKY_HIGH_ID";
	public const string achievement_ice_cream_wagon = "ACHIEVEMENT_ICE_CREAM_WAGON_ID";
	public const string achievement_smart_move = "ACHIEVEMENT_SMART_MOVE_ID";
	public const string achievement_military_operation_ii = "ACHIEVEMENT_MILITARY_OPERATION_II_ID";
	public const string achievement_crash_master_iv = "ACHIEVEMENT_CRASH_MASTER_IV_ID";
	public const string achievement_crash_master_i = "ACHIEVEMENT_CRASH_MASTER_I_ID";
	public const string achievement_jolly_jumper_iii = "ACHIEVEMENT_JOLLY_JUMPER_III_ID";
	public const string achievement_speed_trap = "ACHIEVEMENT_SPEED_TRAP_ID";
	public const string achievement_jolly_jumper_i = "ACHIEVEMENT_JOLLY_JUMPER_I_ID";
	public const string achievement_crash_master_v = "ACHIEVEMENT_CRASH_MASTER_V_ID";
	public const string achievement_vandal_iii = "ACHIEVEMENT_VANDAL_III_ID";
	public const string achievement_military_operation_i = "ACHIEVEMENT_MILITARY_OPERATION_I_ID";
	public const string achievement_smash_up_ii = "ACHIEVEMENT_SMASH_UP_II_ID";
	public const string achievement_vandal_iv = "ACHIEVEMENT_VANDAL_IV_ID";
	public const string achievement_lets_go_diving = "ACHIEVEMENT_LETS_GO_DIVING_ID";
	public const string achievement_rocket_car = "ACHIEVEMENT_ROCKET_CAR_ID";
	public const string achievement_ice_cream_lover_ii = "ACHIEVEMENT_ICE_CREAM_LOVER_II_ID";
	public const string achievement_smash_up_iv = "ACHIEVEMENT_SMASH_UP_IV_ID";
	public const string achievement_smash_up_v = "ACHIEVEMENT_SMASH_UP_V_ID";
	public const string achievement_feed_the_fish = "ACHIEVEMENT_FEED_THE_FISH_ID";
	public const string achievement_secret_agent = "ACHIEVEMENT_SECRET_AGENT_ID";
	public const string achievement_absolute_zero = "ACHIEVEMENT_ABSOLUTE_ZERO_ID";
	public const string achievement_tnt_truck = "ACHIEVEMENT_TNT_TRUCK_ID";
	public const string achievement_vandal_i = "ACHIEVEMENT_VANDAL_I_ID";
	public const string achievement_ice_cream_lover_iii = "ACHIEVEMENT_ICE_CREAM_LOVER_III_ID";
	public const string achievement_tree_hacking = "ACHIEVEMENT_TREE_HACKING_ID";
	public const string achievement_tnt = "ACHIEVEMENT_TNT_ID";
	public const string achievement_boost_pro = "ACHIEVEMENT_BOOST_PRO_ID";
	public const string achievement_vandal_v = "ACHIEVEMENT_VANDAL_V_ID";
	public const string achievement_police_car = "ACHIEVEMENT_POLICE_CAR_ID";
	public const string achievement_secret_vehicle = "ACHIEVEMENT_SECRET_VEHICLE_ID";
	public const string achievement_crash_master_iii = "ACHIEVEMENT_CRASH_MASTER_III_ID";
	public const string achievement_operation_guard_rail = "ACHIEVEMENT_OPERATION_GUARD_RAIL_ID";
	/// <summary>
	/// One of only two leaderboard constants in the class; every other member is an achievement.
	/// </summary>
	public const string leaderboard_secret_vehicle = "LEADERBOARD_SECRET_VEHICLE_ID";
	public const string achievement_ice_cream_lover_i = "ACHIEVEMENT_ICE_CREAM_LOVER_I_ID";
	public const string achievement_smash_up_iii = "ACHIEVEMENT_SMASH_UP_III_ID";
	/// <summary>
	/// The second leaderboard constant, declared among the achievements rather than beside the
	/// first one.
	/// </summary>
	public const string leaderboard_most_damage = "LEADERBOARD_MOST_DAMAGE_ID";
	public const string achievement_smash_up_i = "ACHIEVEMENT_SMASH_UP_I_ID";
	public const string achievement_vandal_ii = "ACHIEVEMENT_VANDAL_II_ID";
	public const string achievement_rising_water_levels = "ACHIEVEMENT_RISING_WATER_LEVELS_ID";
	public const string achievement_military_operation_iii = "ACHIEVEMENT_MILITARY_OPERATION_III_ID";
	public const string achievement_jolly_jumper_ii = "ACHIEVEMENT_JOLLY_JUMPER_II_ID";
	public const string achievement_save_the_forest = "ACHIEVEMENT_SAVE_THE_FOREST_ID";
	public const string achievement_hot_pursuit = "ACHIEVEMENT_HOT_PURSUIT_ID";
}
#endregion // -------------------- GPGSIds --------------------
