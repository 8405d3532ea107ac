/*
 * Drives a character's on-screen presentation: equipment sprites, facing, health bar, floating
 * text, animator states and three popups (battle stats, target selection and item display). Awake
 * captures the renderers' starting head, body and legs sprites as the default armour before
 * anything is equipped over them. Init must then be called with the owning Character before any
 * method that reads owner, such as equipping, the health bar or damage display. Init creates each
 * popup only once, so a later call rebinds the stats popup without duplicating objects. Deferred
 * work, such as messages, the death callback and the switch reset, goes through
 * GameManager.DelayFunction.
 */
using System;
using UnityEngine;
using I2.Loc;

public class CharacterVisuals : MonoBehaviour {
    [SerializeField]
    private GameObject healthBarHolder;
    [SerializeField]
    private GameObject healthBar;
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private SpriteRenderer weaponRenderer;
    [SerializeField]
    private SpriteRenderer headRenderer;
    [SerializeField]
    private SpriteRenderer bodyRenderer;
    [SerializeField]
    private SpriteRenderer legsRenderer;
    [SerializeField]
    private SpriteRenderer handsRenderer;

    /// <summary>
    /// Index 0 is head, 1 is body and 2 is legs, matching the slot indices EquipArmor passes to
    /// GetSprite.
    /// </summary>
    private Sprite[] defaultArmorSprites;

    /// <summary>
    /// Cached from the owner in Init; it decides whether damage and miss messages are flagged
    /// positive.
    /// </summary>
    private bool playerVisuals;

    private BattleStatsPopup statsPopup;
    private SelectTargetPopup targetPopup;

    private Character owner;
    private BattleItemPopup battleItemPopup;

    void Awake() {
        ForceInitDefaultArmorSprites();
    }

    /// <summary>
    /// Whatever sprites the three renderers hold at the moment of the call become the fallback
    /// armour.
    /// </summary>
    public void ForceInitDefaultArmorSprites() {
        defaultArmorSprites = new Sprite[] { headRenderer.sprite, bodyRenderer.sprite, legsRenderer.sprite };
    }

    public void Init(Character owner) {
        this.owner = owner;

        iTween.Init(gameObject);

        if (statsPopup == null) {
            statsPopup = Instantiate(PrefabManager.Instance.statsPopupPrefab).GetComponent<BattleStatsPopup>();
            statsPopup.Init(owner);
            statsPopup.UpdatePosition();
        }
        else {
            statsPopup.Init(owner);
        }

        // Only hostile owners get a target popup; for all others targetPopup stays null, and
        // ToggleTargetPopup and SetTarget do nothing.
        if (targetPopup == null && owner.IsHostile) {
            // Add targetting popup to visuals
            targetPopup = Instantiate(PrefabManager.Instance.targetPopupPrefab).GetComponent<SelectTargetPopup>();
            // Parenting to the visuals first makes the (0, 10) offset relative to them.
            // Reparenting to the owner with world position kept then detaches the popup from the
            // visuals' mirrored scale, which is why UpdateOrientation sets the popup's scale
            // separately.
            targetPopup.transform.SetParent(transform);
            targetPopup.transform.localPosition = new Vector3(0, 10f);
            targetPopup.transform.SetParent(owner.transform, true);
        }

        if (battleItemPopup == null) {
            battleItemPopup = Instantiate(PrefabManager.Instance.battleItemPrefab).GetComponent<BattleItemPopup>();
            battleItemPopup.Hide();
            battleItemPopup.transform.SetParent(transform);
            battleItemPopup.transform.localScale = Vector3.one;
        }

        // Facing is applied before hiding, so everything is oriented correctly when ToggleVisuals
        // later shows the health bar and popups.
        UpdateOrientation(owner.RoomOrientation);

        playerVisuals = owner.IsPlayer;

        ToggleVisuals(false, false);
    }

    public void ToggleMask(bool active) {
        headRenderer.maskInteraction = active ? SpriteMaskInteraction.VisibleInsideMask : SpriteMaskInteraction.None;
        bodyRenderer.maskInteraction = active ? SpriteMaskInteraction.VisibleInsideMask : SpriteMaskInteraction.None;
        legsRenderer.maskInteraction = active ? SpriteMaskInteraction.VisibleInsideMask : SpriteMaskInteraction.None;
        weaponRenderer.maskInteraction = active ? SpriteMaskInteraction.VisibleInsideMask : SpriteMaskInteraction.None;
        handsRenderer.maskInteraction = active ? SpriteMaskInteraction.VisibleInsideMask : SpriteMaskInteraction.None;
    }

    public void EquipWeapon(EquipmentCardInfo equipmentCard) {
        if (equipmentCard == null) {
            weaponRenderer.sprite = null;
            return;
        }
        // Weapons use slot 0 of the card's world images, looked up per owner ID.
        weaponRenderer.sprite = equipmentCard.worldImages.GetSprite(owner.ID, 0);
    }

    public void EquipArmor(EquipmentCardInfo equipmentCard) {
        if (equipmentCard == null) {
            headRenderer.sprite = defaultArmorSprites[0];
            bodyRenderer.sprite = defaultArmorSprites[1];
            legsRenderer.sprite = defaultArmorSprites[2];
            return;
        }

        // Each slot falls back to its own default independently. A card with only a slot 0 sprite
        // changes the head and leaves body and legs at their defaults.
        headRenderer.sprite = equipmentCard.worldImages.GetSprite(owner.ID, 0) == null ? defaultArmorSprites[0] : equipmentCard.worldImages.GetSprite(owner.ID, 0);
        bodyRenderer.sprite = equipmentCard.worldImages.GetSprite(owner.ID, 1) == null ? defaultArmorSprites[1] : equipmentCard.worldImages.GetSprite(owner.ID, 1);
        legsRenderer.sprite = equipmentCard.worldImages.GetSprite(owner.ID, 2) == null ? defaultArmorSprites[2] : equipmentCard.worldImages.GetSprite(owner.ID, 2);
    }

    public void UpdateOrientation(Direction orientation) {
        // Facing Right mirrors the visuals with x = -1. The target popup, parented to the owner,
        // gets the same sign at a magnitude of 0.2.
        transform.localScale = new Vector3(orientation == Direction.Right ? -1f : 1f, 1f, 1f);

        if (targetPopup != null) {
            targetPopup.transform.localScale = new Vector3(orientation == Direction.Right ? -0.2f : 0.2f, 0.2f, 0.2f);
        }
    }

    /// <summary>
    /// Spawning is deferred by delay through DelayFunction, which lets callers stagger text, as
    /// ShowMiss does.
    /// </summary>
    public void ShowMessage(string message, bool isPositive = false, float delay = 0f, int layer = 0) {
        GameManager.Instance.DelayFunction(() => {
            SpawnMessage(message, isPositive, layer);
        }, delay);
    }

    private void SpawnMessage(string message, bool isPositive = false, int layer = 0) {
        VisualsText text = Instantiate(PrefabManager.Instance.visualsTextPrefab).GetComponent<VisualsText>();

        // With worldPositionStays false, the text keeps its prefab local position, now measured
        // from this character.
        text.transform.SetParent(transform, false);

        text.Init(message, isPositive, layer);
    }

    public void ToggleVisuals(bool active, bool isSoft = false) {
        if (active) {
            // The position is refreshed before showing, so the stats popup does not appear where
            // the character used to be.
            statsPopup.UpdatePosition();
        }
        healthBarHolder.SetActive(active);

        ToggleStatsPopup(active, isSoft);

        ToggleTargetPopup(active, isSoft);
    }

    public void ToggleTargetPopup(bool active, bool isSoft = false) {
        if (targetPopup != null) {
            if (active) {
                targetPopup.Show(isSoft);
            }
            else {
                targetPopup.Hide(isSoft);
            }
        }
    }

    public void SetTarget(TargetType target) {
        if (targetPopup != null) {
            targetPopup.SetTarget(target);
        }
    }

    private void ToggleStatsPopup(bool active, bool isSoft = false) {
        if (statsPopup != null) {
            if (active) {
                statsPopup.Show(isSoft);
            }
            else {
                statsPopup.Hide(isSoft);
            }
        }
    }

    public void UpdateStatsPopup() {
        if (statsPopup != null && statsPopup.isActiveAndEnabled) {
            statsPopup.UpdatePosition();
            statsPopup.UpdateData();
        }
    }

    /// <summary>
    /// Health over max, clamped: 30 of 120 gives 0.25, and health above max still shows a full bar.
    /// </summary>
    public void UpdateHealthBar(bool animate = false) {
        UpdateHealthBar(Mathf.Clamp(owner.Health / owner.MaxHealth, 0f, 1f), animate);
    }

    private void UpdateHealthBar(float value, bool animate = false) {
        if (animate) {
            // The animated path tweens only the x scale, over 0.35 with ease-out; the other path
            // snaps it.
            iTween.ScaleTo(healthBar, iTween.Hash(
                "scale", new Vector3(value, 1f, 1f),
                "time", 0.35f,
                "easeType", iTween.EaseType.easeOutQuad
                ));
        }
        else {
            healthBar.transform.localScale = new Vector3(value, 1f, 1f);
        }
    }

    public void ShowDeath(Action callback) {
        // If the animator is not initialised yet, the die trigger waits for a DelayFunction call
        // with its default delay. Either way, the callback fires 1.5 after the trigger is set.
        if (!animator.isInitialized) {
            GameManager.Instance.DelayFunction(() => {
                animator.SetTrigger("die");
                GameManager.Instance.DelayFunction(callback, 1.5f);
            });
        }
        else {
            animator.SetTrigger("die");
            GameManager.Instance.DelayFunction(callback, 1.5f);
        }
    }

    public void ShowStun() {
        animator.SetBool("isStunned", true);
        animator.SetTrigger("stun");
    }

    public void ShowIdle() {
        animator.SetBool("isStunned", false);
        animator.SetTrigger("idle");
    }

    public void ShowSpawn() {
        // Clears isSpawned and enters the spawn state instantly through a zero-length crossfade,
        // restarting it even if it is already playing.
        animator.SetBool("isSpawned", false);
        animator.CrossFade("spawn", 0f);
    }


    public void ShowSwitch(float resetDelay) {
        animator.SetTrigger("switch");
        // After resetDelay, ResetToIdle clears the stun flag and snaps back to idle.
        GameManager.Instance.DelayFunction(ResetToIdle, resetDelay);
    }

    public void ShowPunch() {
        animator.SetTrigger("punch");
    }

    public void ToggleHighlight(bool isOn) {
        // Highlighting disables the animator and tints all five renderers light grey. Turning it
        // off restores white and re-enables the animator.
        animator.enabled = !isOn;

        legsRenderer.color = isOn ? new Color(0.8235294f, 0.8235294f, 0.8235294f) : Color.white;
        headRenderer.color = isOn ? new Color(0.8235294f, 0.8235294f, 0.8235294f) : Color.white;
        handsRenderer.color = isOn ? new Color(0.8235294f, 0.8235294f, 0.8235294f) : Color.white;
        bodyRenderer.color = isOn ? new Color(0.8235294f, 0.8235294f, 0.8235294f) : Color.white;
        weaponRenderer.color = isOn ? new Color(0.8235294f, 0.8235294f, 0.8235294f) : Color.white;
    }

    public void ShowAttack(TargetType type = TargetType.Body) {
        // Attacking always ends a stun pose. Head and Legs have their own triggers, and every
        // other target type uses the generic attack trigger.
        animator.SetBool("isStunned", false);

        switch (type) {
            case TargetType.Head:
                animator.SetTrigger("headshot");
                break;
            case TargetType.Legs:
                animator.SetTrigger("legshot");
                break;
            default:
                animator.SetTrigger("attack");
                break;
        }
    }

    public void ShowRetreat() {
        animator.SetTrigger("retreat");
    }

    public void ShowTakeDamage() {
        // When already in the take-damage state, the animator first snaps to idle so a repeated
        // hit replays the reaction from its start.
        if (!animator.GetCurrentAnimatorStateInfo(0).IsName("take damage")) {
            animator.SetTrigger("take damage");
        }
        else {
            animator.CrossFade("idle", 0f);
            animator.SetTrigger("take damage");
        }
    }

    public void ShowDamage(float damage, Action callback) {
        // The bar is computed from owner.Health minus damage, so the health value is expected not
        // to be reduced yet. For example, 50 of 100 with 20 damage animates the bar to 0.3.
        UpdateHealthBar(Mathf.Clamp((owner.Health - damage) / owner.MaxHealth, 0f, 1f), true);
        // Damage numbers are flagged positive on non-player visuals and negative on the player's.
        ShowMessage(damage.ToString(), !playerVisuals);

        ShowTakeDamage();

        // The callback runs straight after the animation is triggered, and the stats popup refresh
        // comes after it.
        callback?.Invoke();

        UpdateStatsPopup();
    }

    public void ShowMiss(float delay) {
        // A miss is flagged positive on the player's own visuals, the reverse of the damage flag.
        ShowMessage(LocalizationManager.GetTranslation("MISS"), playerVisuals, delay);
    }

    public void ShowRoar() {
        animator.SetTrigger("action");
    }

    public void ShowItem(CardInfo card, bool playAnimation, float duration = 1.2f) {
        if (playAnimation) {
            animator.SetTrigger("action");
        }
        // Placed 12 units above the character each time, before the popup shows the card for
        // duration.
        battleItemPopup.transform.localPosition = new Vector3(0, 12f);
        battleItemPopup.ShowBattleItem(card, duration);
    }

    public void ResetToIdle() {
        animator.SetBool("isStunned", false);
        animator.CrossFade("idle", 0f);
    }

    public void ToggleGrayscale(bool isOn) {
        isOn = false;
        weaponRenderer.material = isOn ? GameManager.Instance.grayscaleMaterial : GameManager.Instance.colorfulMaterial;
        bodyRenderer.material = isOn ? GameManager.Instance.grayscaleMaterial : GameManager.Instance.colorfulMaterial;
        legsRenderer.material = isOn ? GameManager.Instance.grayscaleMaterial : GameManager.Instance.colorfulMaterial;
        headRenderer.material = isOn ? GameManager.Instance.grayscaleMaterial : GameManager.Instance.colorfulMaterial;
        handsRenderer.material = isOn ? GameManager.Instance.grayscaleMaterial : GameManager.Instance.colorfulMaterial;
    }
}
