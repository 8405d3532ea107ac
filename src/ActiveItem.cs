/*
 * Makes an item clickable outside battle: a click registers TryUse with the input controller,
 * which either sends the player on a move animation toward the item or calls Use directly. Use
 * marks the item spent and swaps in the used sprite; the spent flag is saved by CreateSnapshot and
 * restored in SetState. While the item is usable and reachable, Update pulses its brightness, and
 * hovering replaces the pulse with a grey tint.
 */
using UnityEngine;

public class ActiveItem : Item
{
    //movable

    [SerializeField]
    protected Sprite usedImage;
    [SerializeField]
    protected bool infiniteUse;
    [SerializeField]
    protected SoundEntity OnUseSound;
    protected bool isUsed;
    /// <summary>
    /// Subclasses override this; here only an unused item needs the player to move to it first.
    /// </summary>
    protected virtual bool MoveNeeded
    {
        get
        {
            return !isUsed;
        }
    }

    //glowing

    private float time;
    private bool isDirty;

    public override void SetState(IData _data)
    {
        base.SetState(_data);
        if (data.isUsed)
        {
            isUsed = true;
            if (usedImage != null)
            {
                foreach (SpriteRenderer spriteRenderer in spriteRenderers)
                {
                    spriteRenderer.sprite = usedImage;
                }
            }
        }
    }

    public override void CreateSnapshot()
    {
        base.CreateSnapshot();
        data.isUsed = isUsed;
    }

    private void OnClick()
    {
        if (!GameManager.Instance.IsInBattle)
        {
            InputController.Instance.RegisterOnClickAction(TryUse, null);
        }
    }

    private void Update()
    {
        // Glows only while the setting is on, the player can reach the item, it has uses left and
        // no battle is running; any other frame falls through to the reset below.
        if (UIManager.Instance.IsSettingActive(SettingType.GlowActiveItems) && accessibleByPlayer && (!isUsed || infiniteUse))
        {
            if (!GameManager.Instance.IsInBattle)
            {
                isDirty = true;
                time += Time.deltaTime;
                foreach (SpriteRenderer spriteRenderer in spriteRenderers)
                {
                    // PingPong(time, 1) rises from 0 to 1 and back every 2 seconds, so brightness
                    // swings from 1 down to 185/255 and up again, with zero saturation.
                    spriteRenderer.color = Color.HSVToRGB(0, 0, Mathf.Lerp(1f, 185f / 255, Mathf.PingPong(time, 1)));
                }
                return;
            }
        }

        // isDirty limits the reset to white to the first frame after glowing stops.
        if (isDirty)
        {
            foreach (SpriteRenderer spriteRenderer in spriteRenderers)
            {
                spriteRenderer.color = Color.white;
            }
            time = 0;
            isDirty = false;
        }
    }

    private void OnMouseEnter()
    {
        if (GameManager.Instance.IsInBattle) return;
        if (isUsed && !infiniteUse) return;

        // Clearing this also stops Update's glow while the cursor rests on the item.
        accessibleByPlayer = false;
        foreach (SpriteRenderer spriteRenderer in spriteRenderers)
        {
            spriteRenderer.color = new Color(0.8235294f, 0.8235294f, 0.8235294f);
        }
    }

    private void OnMouseExit()
    {
        if (isUsed && !infiniteUse) return;
        
        accessibleByPlayer = true;
        foreach (SpriteRenderer spriteRenderer in spriteRenderers)
        {
            spriteRenderer.color = Color.white;
        }
    }

    public override bool IsActive
    {
        get
        {
            return true;
        }
    }

    private void TryUse()
    {
        if (GameManager.Instance.ActivePlayer.lockMovement) return;
        if (MoveNeeded && UIManager.Instance.IsSettingActive(SettingType.LootAnimation))
        {
            GameManager.Instance.ActivePlayer.MoveAnimation(this);
        }
        else
        {
            Use();
        }
    }

    protected virtual void Use()
    {
        // The use sound plays only on the first use, not on repeat uses of infinite items.
        if (!isUsed && audioSource != null && OnUseSound != null)
        {
            SoundManager.Play(OnUseSound);
        }
        isUsed = true;
        if (usedImage != null)
        {
            foreach (SpriteRenderer spriteRenderer in spriteRenderers)
            {
                spriteRenderer.sprite = usedImage;
            }
        }
    }
}
