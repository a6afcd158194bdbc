/// <summary>
/// Empty message that a battery pickup publishes and Player receives to add score and recharge its
/// battery.
/// </summary>
public class GetBatteryEvent
{

}
