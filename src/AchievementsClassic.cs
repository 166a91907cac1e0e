/*
 * Holds static lookup tables for achievements: each key maps to a platform achievement identifier
 * string and to a coin reward, and a separate list names a subset of the keys. All data lives in
 * static fields built when the type initializes, so the empty constructor sets up nothing and
 * callers read the tables directly. The same 38 keys appear in both dictionaries, in the same
 * order, so a key found in one can be looked up in the other.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class AchievementsClassic
{
	public AchievementsClassic()
	{
	}

    /// <summary>
    /// Maps each key to its identifier string, written as key then value pairs. Values are typed
    /// object, so callers cast them back to string; adding an achievement means adding its key here
    /// and in Coins together.
    /// </summary>
    public static readonly Dictionary<string,object> Achievements = Utils.CreateDictionary(
        #region Achievements
        "Vandal1", "YOUR_ACHIEVEMENT_ID_VANDAL1",
        "Vandal2", "YOUR_ACHIEVEMENT_ID_VANDAL2",
        "Vandal3", "YOUR_ACHIEVEMENT_ID_VANDAL3",
        "Vandal4", "YOUR_ACHIEVEMENT_ID_VANDAL4",
        "Vandal5", "YOUR_ACHIEVEMENT_ID_VANDAL5",
        "CrashMaster1", "YOUR_ACHIEVEMENT_ID_CRASHMASTER1",
        "CrashMaster2", "YOUR_ACHIEVEMENT_ID_CRASHMASTER2",
        "CrashMaster3", "YOUR_ACHIEVEMENT_ID_CRASHMASTER3",
        "CrashMaster4", "YOUR_ACHIEVEMENT_ID_CRASHMASTER4",
        "CrashMaster5", "YOUR_ACHIEVEMENT_ID_CRASHMASTER5",
        "SmashUp1", "YOUR_ACHIEVEMENT_ID_SMASHUP1",
        "SmashUp2", "YOUR_ACHIEVEMENT_ID_SMASHUP2",
        "SmashUp3", "YOUR_ACHIEVEMENT_ID_SMASHUP3",
        "SmashUp4", "YOUR_ACHIEVEMENT_ID_SMASHUP4",
        "SmashUp5", "YOUR_ACHIEVEMENT_ID_SMASHUP5",
        "IceCream1", "YOUR_ACHIEVEMENT_ID_ICECREAM1",
        "IceCream2", "YOUR_ACHIEVEMENT_ID_ICECREAM2",
        "IceCream3", "YOUR_ACHIEVEMENT_ID_ICECREAM3",
        "JollyJumper1", "YOUR_ACHIEVEMENT_ID_JOLLYJUMPER1",
        "JollyJumper2", "YOUR_ACHIEVEMENT_ID_JOLLYJUMPER2",
        "JollyJumper3", "YOUR_ACHIEVEMENT_ID_JOLLYJUMPER3",
        "BoostPro", "YOUR_ACHIEVEMENT_ID_BOOSTPRO",
        "HotPursuit", "YOUR_ACHIEVEMENT_ID_HOTPURSUIT",
        "SecretAgent", "YOUR_ACHIEVEMENT_ID_SECRETAGENT",
        "SkyHigh", "YOUR_ACHIEVEMENT_ID_SKYHIGH",
        "TNT", "YOUR_ACHIEVEMENT_ID_TNT",
        "Unsmart", "YOUR_ACHIEVEMENT_ID_UNSMART",
        "NatureBoy", "YOUR_ACHIEVEMENT_ID_NATUREBOY",
        "Zero", "YOUR_ACHIEVEMENT_ID_ZERO",
        "Military1", "YOUR_ACHIEVEMENT_ID_MILITARY1",
        "Military2", "YOUR_ACHIEVEMENT_ID_MILITARY2",
        "Military3", "YOUR_ACHIEVEMENT_ID_MILITARY3",
        "TankSmart", "YOUR_ACHIEVEMENT_ID_TANKSMART",
        "SpeedTrap", "YOUR_ACHIEVEMENT_ID_SPEEDTRAP",
        "SafeTheForest", "YOUR_ACHIEVEMENT_ID_SAFETHEFOREST",
        "RisingWaterLevels", "YOUR_ACHIEVEMENT_ID_RISINGWATERLEVELS",
        "LetsGoDiving", "YOUR_ACHIEVEMENT_ID_LETSGODIVING",
        "FeedTheFish", "YOUR_ACHIEVEMENT_ID_FEEDTHEFISH"
        #endregion Achievements
        );

    /// <summary>
    /// Coin reward per key, stored as boxed ints and therefore read back with a cast to int.
    /// Numbered series grow with the tier, for example Vandal1 through Vandal5 pay 500, 1000, 2500,
    /// 5000 and 10000.
    /// </summary>
    public static readonly Dictionary<string,object> Coins = Utils.CreateDictionary(
        #region Coins
        "Vandal1", 500,
        "Vandal2", 1000,
        "Vandal3", 2500,
        "Vandal4", 5000,
        "Vandal5", 10000,
        "CrashMaster1", 500,
        "CrashMaster2", 1000,
        "CrashMaster3", 2500,
        "CrashMaster4", 5000,
        "CrashMaster5", 10000,
        "SmashUp1", 500,
        "SmashUp2", 1000,
        "SmashUp3", 2500,
        "SmashUp4", 5000,
        "SmashUp5", 10000,
        "IceCream1", 500,
        "IceCream2", 1000,
        "IceCream3", 2500,
        "JollyJumper1", 250,
        "JollyJumper2", 1000,
        "JollyJumper3", 2500,
        "BoostPro", 500,
        "HotPursuit", 1000,
        "SecretAgent", 1000,
        "SkyHigh", 1000,
        "TNT", 500,
        "Unsmart", 500,
        "NatureBoy", 250,
        "Zero", 250,
        "Military1", 500,
        "Military2", 1000,
        "Military3", 2500,
        "TankSmart", 500,
        "SpeedTrap", 1000,
        "SafeTheForest", 1000,
        "RisingWaterLevels", 1000,
        "LetsGoDiving", 500,
        "FeedTheFish", 250
        #endregion Coins
        );

    /// <summary>
    /// Non-generic list of 28 keys, every one also present in Achievements; ten keys are left out,
    /// among them Vandal1 and HotPursuit. Membership tests need the exact key string.
    /// </summary>
    public static IList hiddenAchs = Utils.CreateList(
        "Vandal2", "Vandal3", "Vandal4", "Vandal5",
        "CrashMaster2", "CrashMaster3", "CrashMaster4", "CrashMaster5",
        "SmashUp2", "SmashUp3", "SmashUp4", "SmashUp5",
        "NatureBoy", "Zero", "BoostPro", "Unsmart",
        "TNT", "IceCream1", "IceCream2", "IceCream3",
        "JollyJumper1", "JollyJumper2", "JollyJumper3", "FeedTheFish", 
        "Military1", "Military2", "Military3", "TankSmart"
        );
}
