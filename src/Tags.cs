/// <summary>
/// Holds Unity tag names as shared string constants, so every comparison uses one spelling. They
/// are static readonly rather than const, so the values are read at run time.
/// </summary>
public class Tags
{
    public static readonly string Dynamite = "Dynamite";
    public static readonly string Coins = "Coins";
    public static readonly string Car = "Car";
    public static readonly string Player = "Player";
    public static readonly string Decor = "Decor";
    public static readonly string Collectable = "Collectable";
    public static readonly string TreeGroup = "TreeGroup";
    public static readonly string Sensor = "Sensor";
    public static readonly string GroundRoad = "GroundRoad";
    public static readonly string Terrain = "Terrain";
};
