/// <summary>
/// Supplies a device id string, a forced device change returning a string, and a long tick count.
/// </summary>
public interface IDeviceManager
{

	string GetDeviceId();

	string ForceDeviceChange();

	long GetTicks();
}
