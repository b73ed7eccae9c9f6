/// <summary>
/// Type of Enemy.enemyParty; nothing reads it yet.
/// </summary>
public class EnemyParty
{
}
