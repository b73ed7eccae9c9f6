using UnityEngine;

/// <summary>
/// Enemy data kept as an asset; combat changes currentHP and currentMP on the asset at runtime.
/// </summary>
[CreateAssetMenu(fileName = "New Enemy", menuName = "Enemy")]
public class Enemy : ScriptableObject
{
    public string enemyName;
    public int enemyLvl;
    public int maxHP;
    public int currentHP;
    public int maxMP;
    public int currentMP;
    public int str;
    public int mag;
    public int def;
    public int speed;
    /// <summary>
    /// Combat starts when a roll in [0,1] is below this value, so a higher value means more
    /// encounters.
    /// </summary>
    public float encounterChance;
    public GameObject enemyPrefab;
    public Attacks_Objects[] attackList;
    public EnemyState enemyState;
    public EnemyParty enemyParty;

}
