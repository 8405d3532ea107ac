/*
 * Shows one active skill as a button whose interactability, caption, icon and cooldown overlay
 * show whether the active player can use the skill against the active enemy right now. Init binds
 * the skill and the click handler, then calls Refresh. Refresh and the Interactable setter both
 * ask the skill's TryExecute, and then UpdateLook redraws everything from the resulting button
 * state. A falling cooldown fill is animated through iTween, which calls UpdateFillAmount by name.
 */
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0649

[RequireComponent(typeof(Button))]
public class SkillButton : MonoBehaviour
{
    private const float COOLDOWN_ANIMATION_TIME = 0.35f;

    [SerializeField]
    private Button button;

    [SerializeField]
    private Image picImage;
    [SerializeField]
    private Image cooldownButtonImage;
    [SerializeField]
    private Image cooldownPicImage;

    [SerializeField]
    private Text cooldownText;
    [SerializeField]
    private Text captionText;

    [SerializeField]
    private Sprite headSprite;
    [SerializeField]
    private Sprite bodySprite;
    [SerializeField]
    private Sprite legsSprite;

    private ActiveSkill activeSkill;

    public bool Interactable
    {
        get { return button.interactable; }
        set
        { 
            // The button is enabled only if the skill can execute and the caller passes true.
            // Passing false disables even a usable skill, and the caption is then given the
            // disabled colour after UpdateLook has set its own.
            button.interactable = activeSkill.TryExecute(GameManager.Instance.ActivePlayer, GameManager.Instance.ActiveEnemy, out string message) && value;
            UpdateLook(message);
            if (!value)
            {
                captionText.color = button.colors.disabledColor;
            }
        }
    }

    public void Init(ActiveSkill activeSkill)
    {
        gameObject.SetActive(true);

        this.activeSkill = activeSkill;
        picImage.sprite = activeSkill.info.pic;
        picImage.color = activeSkill.info.picColor;
        cooldownPicImage.sprite = activeSkill.info.pic;

        // Clearing listeners first keeps repeated Init calls from stacking click handlers.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() =>
        {
            GameManager.Instance.TryPerformAction(activeSkill.SkillType);
        });

        Refresh();
    }

    public void Refresh()
    {
        button.interactable = activeSkill.TryExecute(GameManager.Instance.ActivePlayer, GameManager.Instance.ActiveEnemy, out string message);
        UpdateLook(message);
    }

    private void UpdateLook(string message)
    {
        if (!Interactable)
        {
            cooldownPicImage.color = button.colors.disabledColor;
            captionText.color = button.colors.disabledColor;
            captionText.color = Color.red;
        }
        else
        {
            captionText.color = Color.white;
        }


        // Every redraw moves this button to the first sibling position under its parent.
        transform.SetAsFirstSibling();

        // Attack buttons show the body part the player is targeting. A target value not listed
        // here leaves the sprites unchanged.
        if (activeSkill.info.type == SkillType.Attack)
        {
            switch(GameManager.Instance.ActivePlayer.Target)
            {
                case TargetType.Head:
                    picImage.sprite = headSprite;
                    cooldownPicImage.sprite = headSprite;
                    break;
                case TargetType.Body:
                    picImage.sprite = bodySprite;
                    cooldownPicImage.sprite = bodySprite;
                    break;
                case TargetType.Legs:
                    picImage.sprite = legsSprite;
                    cooldownPicImage.sprite = legsSprite;
                    break;
            }
        }

        picImage.color = button.interactable ? activeSkill.info.picColor : new Color(activeSkill.info.picColor.r, activeSkill.info.picColor.g, activeSkill.info.picColor.b, 0.5f);
        // A usable skill shows its success chance with at most one decimal. Attacks aimed at head
        // or legs get an asterisk prefix, e.g. "* 72.5%". An unusable skill shows TryExecute's
        // message instead.
        captionText.text = button.interactable ? (activeSkill.info.type == SkillType.Attack && GameManager.Instance.ActivePlayer.Target != TargetType.Body ? "* " : "" ) + activeSkill.SuccessChance(GameManager.Instance.ActivePlayer, GameManager.Instance.ActiveEnemy).ToString("0.#") + "%" : message;
        captionText.fontSize = button.interactable ? 25 : 20;

        // Cooldown turns are capped at the skill's full cooldown and hidden when zero.
        cooldownText.text = Mathf.Min(activeSkill.CurrentCoolDown, activeSkill.CoolDown) == 0 ? "" : Mathf.Min(activeSkill.CurrentCoolDown, activeSkill.CoolDown).ToString();

        float fillAmount = 0;
        // The fill is the remaining cooldown fraction, clamped to 1, so 1 of 4 turns left gives
        // 0.25. A zero cooldown keeps the fill at 0 and avoids dividing by zero.
        if(activeSkill.CoolDown != 0)
        {
            fillAmount = Mathf.Min(1, (float)activeSkill.CurrentCoolDown / activeSkill.CoolDown);
        }

        // Only a decrease is animated, over 0.35 seconds. An increase, such as a freshly started
        // cooldown, is set at once.
        if (fillAmount < cooldownPicImage.fillAmount)
        {
            iTween.ValueTo(gameObject, iTween.Hash(
                "easetype", iTween.EaseType.linear,
                "from", cooldownPicImage.fillAmount,
                "to", fillAmount,
                "time", COOLDOWN_ANIMATION_TIME,
                "onupdate", "UpdateFillAmount",
                "onupdatetarget", gameObject
            ));
        }
        else
        {
            cooldownButtonImage.fillAmount = fillAmount;
            cooldownPicImage.fillAmount = fillAmount;
        }
    }
    /// <summary>
    /// iTween calls this by name through "onupdate", so it must keep this name and its float
    /// parameter.
    /// </summary>
    private void UpdateFillAmount(float fillAmount)
    {
        cooldownPicImage.fillAmount = fillAmount;
        cooldownButtonImage.fillAmount = fillAmount;
    }

}
