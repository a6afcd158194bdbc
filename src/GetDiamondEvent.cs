/// <summary>
/// Empty message that a diamond pickup publishes and Player receives to add score and count
/// diamonds.
/// </summary>
public class GetDiamondEvent
{

}
