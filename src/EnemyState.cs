/// <summary>
/// Type of Enemy.enemyState; nothing reads it yet.
/// </summary>
public class EnemyState
{
}
