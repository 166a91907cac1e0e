/// <summary>
/// Holds achievement thresholds as static readonly longs. They are grouped by name, and numbered
/// tiers rise within each group. The class also holds string data that links achievements to cars.
/// </summary>
public class AchievementConstants{
	
	/// <summary>
	/// Within each numbered group a higher suffix always carries a larger threshold, for example
	/// IceCones at 25, 50 and 150.
	/// </summary>
	public static readonly long IceCones1 = 25;
	public static readonly long IceCones2 = 50;
	public static readonly long IceCones3 = 150;
	
	
	public static readonly long Vandal1 = 10000000; // 10 million
	public static readonly long Vandal2 = 50000000; // 50 million
	public static readonly long Vandal3 = 200000000; // 200 million
	public static readonly long Vandal4 = 400000000; // 400 million
	public static readonly long Vandal5 = 800000000; // 800 million
	
	public static readonly long CrashMaster1 = 1000000; // 1 million
	public static readonly long CrashMaster2 = 5000000; // 5 million
	public static readonly long CrashMaster3 = 10000000; // 10 million
	public static readonly long CrashMaster4 = 30000000; // 30 million
	public static readonly long CrashMaster5 = 100000000; // 100 million
	
	public static readonly long SmashUp1 = 10;
	public static readonly long SmashUp2 = 30;
	public static readonly long SmashUp3 = 50;
	public static readonly long SmashUp4 = 80;
	public static readonly long SmashUp5 = 150;
	
	public static readonly long SkyHigh = 200;
	public static readonly long SecretAgent = 1000000;
	
	public static readonly long JollyJumper1 = 10;
	public static readonly long JollyJumper2 = 30;
	public static readonly long JollyJumper3 = 60;
	public static readonly long JollyJumper4 = 100;
	
	public static readonly long HotPursuit = 7;
	
	public static readonly long Military1 =  30;
	public static readonly long Military2 =  50;
	public static readonly long Military3 =  100;
	
	public static readonly long SpeedTrap = 10;
	
	public static readonly long SafeTheForest = 100;
	
	public static readonly long RisingWaterLevels = 100;
	
	/// <summary>
	/// This field is not readonly, so both the array reference and its entries can change at run
	/// time.
	/// </summary>
	public static string[] sportcars = {"Atilog", "Cubara", "Liga"};
	
	/// <summary>
	/// One space-separated string in which each word ending in a colon, such as "Coupe:", is
	/// followed by plain words up to the next colon-ended word; for example, "Tank:" is followed by
	/// TankSmart and Military.
	/// </summary>
	public static readonly string AchievementsToCars = "Coupe: BoostPro Unsmart Pickup: TNT IceTruck: FeedTheFish IceCream JollyJumper Tank: TankSmart Military";
}
