/// <summary>
/// Empty message that Player publishes when its battery runs out; GameManager shows the game-over
/// screen when it receives it.
/// </summary>
public class NonBatteryEvent
{

}
