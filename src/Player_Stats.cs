using UnityEngine;

public class Player_Stats : MonoBehaviour
{
    public Player player;

    /// <summary>
    /// One level up: the experience over the maximum is kept, and max HP and MP follow
    /// Menu_Controller.NewGame's formulas before both are refilled.
    /// </summary>
    public void PlayerLvlUP()
    {
        player.playerLvl++;
        player.playerCurrentExp -= player.playerMaxExp;
        player.playerMaxExp = Mathf.RoundToInt(player.playerMaxExp * 1.5f);
        player.str += 2;
        player.mag += 2;
        player.def += 2;
        player.speed += 1;
        player.maxHP = 350 + player.str * 5;
        player.maxMP = 250 + player.mag * 5;
        player.currentHP = player.maxHP;
        player.currentMP = player.maxMP;
        Debug.Log($"{player.playerName} subiu para o nível {player.playerLvl}!");
    }
}
