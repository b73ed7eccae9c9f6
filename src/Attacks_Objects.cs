/*
 * Skill asset holding name, type, power values, mana cost and an animation; combat treats an
 * attackType of "heal" as healing, in any letter case.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "New Skill", menuName = "Skill")]
public class Attacks_Objects : ScriptableObject
{

    public string attackName;
    public string attackType;
    public int strPower;
    public int magPower;
    public int manaCost;
    public Animation skillAnimation;

}
