/*
 * A skill button: SetValue stores the skill, fills its three labels and hooks the click, and a
 * click passes the stored skill to the shared Combat_Handler to run a turn.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Button_Behaviour : MonoBehaviour
{
    public TMP_Text btnSkillName;
    public TMP_Text btnSkillPwr;
    public TMP_Text btnSkillCost;

    private Attacks_Objects attack;
    private Button button;

    private void Awake()
    {
        // Cached in Awake so SetValue can hook the click.
        button = GetComponent<Button>();
    }

    public void SetValue(Attacks_Objects attack, string buttonSkillName, string buttonSkillPwr, string buttonSkillCost)
    {
        this.attack = attack;
        btnSkillName.text = buttonSkillName;
        btnSkillPwr.text = buttonSkillPwr;
        btnSkillCost.text = buttonSkillCost;

        button.onClick.AddListener(OnButtonClick);
    }

    private void OnDestroy()
    {
        button.onClick.RemoveListener(OnButtonClick);
    }
    public void OnButtonClick()
    {
        // Relies on Combat_Handler.Instance having been set in its Awake.
        Combat_Handler.Instance.StartAttack(attack);
    }
}
