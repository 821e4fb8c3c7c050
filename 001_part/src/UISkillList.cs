/*
 * Builds one UISkill row per skill by cloning a template, stacks the rows downward, and keeps a
 * total damage label current.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISkillList : MonoBehaviour
{
    public GameObject skillTemplate;
    public Skills playerUpgrades;
    public Text textTotalPlayerDPS;

    void Start()
    {
        for( int i = 0; i < playerUpgrades.skills.Length; i++ )
        {
            GameObject skillGO = (GameObject)GameObject.Instantiate( skillTemplate );
            skillGO.transform.SetParent( skillTemplate.transform.parent, false );
            // Each row sits 60 units below the previous one, so row 2 is 120 units under the
            // template.
            skillGO.transform.localPosition = skillTemplate.transform.localPosition + new Vector3( 0, i * -60, 0 );
            UISkill uiUpgrade = skillGO.GetComponent<UISkill>();
            uiUpgrade.SetSkill( playerUpgrades.skills[i] );
            playerUpgrades.skills[i].onSkillChanged.AddListener( OnSkillChanged );
        }

        // The template stays only as a source for clones and is hidden once they exist.
        skillTemplate.SetActive( false );
        OnSkillChanged();

        Heroes.onHeroesChanged.AddListener( OnHeroesChanged );
    }

    void OnSkillChanged()
    {
        // Recomputed on any skill or hero change, because both feed into the click damage total.
        textTotalPlayerDPS.text = ClickerUtils.FormatValue( Skills.GetClickDamage( false ) );
    }

    void OnHeroesChanged()
    {
        OnSkillChanged();
    }
}
