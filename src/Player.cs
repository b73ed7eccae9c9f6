using UnityEngine;

/// <summary>
/// Player data kept as an asset; NewGame, combat and level-ups change it at runtime.
/// </summary>
[CreateAssetMenu(fileName = "New Player", menuName = "Player")]
public class Player : ScriptableObject
{
    public string playerName;
    public int playerLvl;
    public int playerCurrentExp;
    public int playerMaxExp;
    public int maxHP;
    public int currentHP;
    public int maxMP;
    public int currentMP;
    public int str;
    public int mag;
    public int def;
    public int speed;
    public Attacks_Objects[] attackList;
}
