/// <summary>
/// Empty message that the treasure publishes; Player adds the clear bonus and GameManager shows the
/// clear screen.
/// </summary>
public class GoalEvent
{
}
