using UnityEngine;

/// <summary>
/// Fills the shared Enemy asset's current HP and MP from its maximums when the scene starts.
/// </summary>
public class Enemies_Status : MonoBehaviour
{
    public Enemy enemyData;
    private SkinnedMeshRenderer myRender;

    // Start is called before the first frame update
    void Start()
    {
        // Writes into the asset itself, so every user of this Enemy sees the reset values.
        enemyData.currentHP = enemyData.maxHP;
        enemyData.currentMP = enemyData.maxMP;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
