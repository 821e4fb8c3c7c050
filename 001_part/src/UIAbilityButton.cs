/*
 * One ability's button in the ability bar. SetAbility binds it to an ActiveAbilities.Ability,
 * fills its texts and sprite, and subscribes to the ability's activated, recharging and ready
 * events, which switch interactability and animator triggers. Update polls the ability's state
 * every frame to size the scrollbar as a timer and show the remaining seconds. Hovering shows the
 * hint panel, and artifact changes rebuild the description and cooldown hint one frame later.
 * Start and Update both read ability, so SetAbility has to run first.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;

public class UIAbilityButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
    public Text textName;
    public Text textDescription;
    public Text textCooldown;
    public Text textQuickKey;
    public Text textCooldownHint;
    public GameObject hintGO;
    public Button abilityButton;
    public Scrollbar abilityScrollbar;
    public Animator buttonAnimator;
    public Image symbol;
    private ActiveAbilities.Ability ability;

    public void SetAbility (ActiveAbilities.Ability ability) {
        this.ability = ability;
        textName.text = ability.shortName;
        textDescription.text = ability.descriptionDelegate();
        textCooldown.text = ClickerUtils.FormatSeconds(ability.rechargeSeconds);

        RefreshQuickKeyHints();
        RefreshCooldownHint();

        ability.onActivated.AddListener(OnAbilityActavited);
        ability.onRecharging.AddListener(OnAbilityRecharging);
        ability.onReady.AddListener(OnAbilityReady);

        symbol.sprite = ability.sprite;

        abilityButton.onClick.AddListener(OnClickAbility);

        // A button bound while the ability is still recharging starts disabled; OnAbilityReady
        // re-enables it.
        if (ability.GetSecondsUntilRecharged() > 0) {
            abilityButton.interactable = false;
        }
    }

    private void RefreshCooldownHint () {
        // Units are chosen by threshold, with a minute of 60 seconds: 45 s uses FormatSeconds, 60
        // gives "1 Minute", 300 gives "5 Minutes", and 7200 gives "2 Hours". The integer division
        // drops the remainder, so 90 s gives 1.
        if (ability.rechargeSeconds < ClickerUtils.SECONDS_PER_MINUTE) {
            textCooldownHint.text = "Cooldown: " + ClickerUtils.FormatSeconds(ability.rechargeSeconds);
        } else if (ability.rechargeSeconds == ClickerUtils.SECONDS_PER_MINUTE) {
            textCooldownHint.text = "Cooldown: 1 Minute";
        } else if (ability.rechargeSeconds < ClickerUtils.SECONDS_PER_HOUR) {
            int minutes = ability.rechargeSeconds / ClickerUtils.SECONDS_PER_MINUTE;
            textCooldownHint.text = string.Format ("Cooldown: {0} Minutes", minutes.ToString());
        } else if (ability.rechargeSeconds == ClickerUtils.SECONDS_PER_HOUR) {
            textCooldownHint.text = "Cooldown: 1 Hour";
        } else {
            int hours = ability.rechargeSeconds / ClickerUtils.SECONDS_PER_HOUR;
            textCooldownHint.text = string.Format ("Cooldown: {0} Hours", hours.ToString());
        }
    }

    public void OnPointerEnter(PointerEventData eventData) {
        hintGO.SetActive (true);
    }

    public void OnPointerExit(PointerEventData eventData) {
        hintGO.SetActive (false);
    }
    private void Start() {
        Artifacts.onArtifactChanged.AddListener(OnArtifactChanged);
        RefreshQuickKeyHints();
    }

    private void OnArtifactChanged() {
        // Coroutines cannot start on an inactive object, so inactive buttons skip this refresh.
        if (this.gameObject.activeSelf) {
            StartCoroutine(AfterArtifactChanged());
        }
    }


    private IEnumerator AfterArtifactChanged() {
        // Waits one frame, so the description and hint are rebuilt on the next frame rather than
        // during the artifact event.
        yield return 0;
        textDescription.text = ability.descriptionDelegate();
        RefreshCooldownHint();
    }

    private void RefreshQuickKeyHints() {
        textQuickKey.text = ability.quickKey;
    }

    private void Update() {
        // While Active the bar shrinks with the remaining active time; while Recharging it fills
        // as 1 minus the normalized remaining time; when Ready it is full. The matching trigger is
        // set on every frame.
        if (ability.GetState() == ActiveAbilities.Ability.State.Active) {
            abilityScrollbar.size = ability.GetNormalizedTimeRemaining();
            buttonAnimator.SetTrigger("Active");
        } else if (ability.GetState() == ActiveAbilities.Ability.State.Recharging) {
            abilityScrollbar.size = 1 - ability.GetNormalizedTimeRemaining();
            buttonAnimator.SetTrigger("Recharge");
        } else if (ability.GetState() == ActiveAbilities.Ability.State.Ready) {
            abilityScrollbar.size = 1;
            buttonAnimator.SetTrigger("Normal");
        }

        int remainingSeconds = ability.GetRemainingSeconds();
        // The countdown text is hidden at zero or below and shown otherwise.
        if (remainingSeconds <= 0) {
            textCooldown.enabled = false;
        }
        else {
            textCooldown.enabled = true;
            textCooldown.text = ClickerUtils.FormatSeconds(ability.GetRemainingSeconds());
        }
    }

    private void OnClickAbility() {
        // Activation goes through the quick-key group rather than this single ability.
        ActiveAbilities.ActivateAbilityGroup(ability.quickKey);
    }

    private void OnAbilityActavited() {
        // The button stays disabled until the ability's onReady fires.
        abilityButton.interactable = false;
        buttonAnimator.SetTrigger("Active");
    }

    private void OnAbilityRecharging() {
        buttonAnimator.SetTrigger("Recharge");
    }

    private void OnAbilityReady() {
        abilityButton.interactable = true;
    }
}
