/// <summary>
/// Marks an enum whose values are stored, so its members keep their explicit numbers and must not be
/// renumbered.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Enum)]
public class PersistentEnumAttribute : System.Attribute
{
}
