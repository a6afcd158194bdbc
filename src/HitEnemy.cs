/// <summary>
/// Message carrying the touching enemy's damage, which Player subtracts from both its battery and
/// its score.
/// </summary>
public class HitEnemy
{
    public float damage { set; get; }
}
