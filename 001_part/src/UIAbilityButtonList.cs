/*
 * Builds one UIAbilityButton per ability from a template. The first five buttons go into rows[0]
 * and the rest into rows[1]. Only as many buttons as abilities purchased are shown, and the count
 * is rechecked on every purchase.
 */
using UnityEngine;

public class UIAbilityButtonList : MonoBehaviour {
    public UIAbilityButton abilityButtonTemplate;
    public Transform[] rows;
    private UIAbilityButton[] abilityButtons;

    private void Start() {
        abilityButtons = new UIAbilityButton[ActiveAbilities.GetAbilities().Length];
        int index = 0;
        foreach (ActiveAbilities.Ability ability in ActiveAbilities.GetAbilities()) {            
            UIAbilityButton abilityButton = Instantiate (abilityButtonTemplate) as UIAbilityButton;
            abilityButton.transform.SetParent (index < 5 ? rows[0] : rows[1], false);
            abilityButton.SetAbility (ability);
            ability.onPurchased.AddListener (OnAbilityPurchased);
            abilityButtons[index] = abilityButton;
            // Every clone starts hidden; Refresh then decides which ones to show.
            abilityButton.gameObject.SetActive (false);
            index++;
        }
        // The template is hidden so only the clones appear.
        abilityButtonTemplate.gameObject.SetActive (false);

        Refresh();
    }

    private void OnAbilityPurchased() {
        Refresh();
    }

    private void Refresh() {
        for (int n = 0; n < abilityButtons.Length; n++) {
            // Buttons are shown by index: with 3 purchased, indexes 0 to 2 show, so the visible
            // ones are the first N in GetAbilities order.
            abilityButtons[n].gameObject.SetActive(n < ActiveAbilities.GetPurchasedAbilityTotal());
        }
    }
}
