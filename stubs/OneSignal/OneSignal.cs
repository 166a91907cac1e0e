// Stand-in for the OneSignal SDK: prints the tags it is sent.
public class OneSignal
{
    public static void SendTag(string tagName, string tagValue)
    {
        System.Console.WriteLine("[analytics] OneSignal.SendTag " + tagName + "=" + tagValue);
    }
}
