/*
 * A one-shot trap. When a player or enemy enters, it triggers 0.1 s later and rolls against the
 * target's evasion. A hit shows damage and applies Bleeding after a short delay; an evaded roll
 * shows a miss. Either way the trap is marked used, the flag goes into the snapshot, and after
 * loading a used trap shows usedSprite with its animator off.
 */
using UnityEngine;
using I2.Loc;

public class SpikesItem : Item
{
    [SerializeField]
    private Sprite usedSprite;

    [SerializeField]
    private Animator animator;

    [SerializeField]
    private SoundEntity hitSound;

    [SerializeField]
    private SoundEntity missSound;

    [SerializeField]
    private SoundEntity executeSound;

    private const float DELAY = 0.2f;

    private bool isUsed;

    public override void SetState(IData _data)
    {
        base.SetState(_data);
        // A trap restored as used stops animating and shows usedSprite on every renderer, so it
        // does not replay its trigger.
        isUsed = ((ItemData)_data).isUsed;
        if (isUsed == true)
        {
            animator.enabled = false;
            foreach (SpriteRenderer sr in spriteRenderers)
            {
                sr.sprite = usedSprite;
            }
        }
    }

    public override void CreateSnapshot()
    {
        base.CreateSnapshot();
        data.isUsed = isUsed;
    }

    public override void PlayerEnter(Player player)
    {
        base.PlayerEnter(player);

        GameManager.Instance.DelayFunction(() => ActivateTrap(player), 0.1f);
    }

    public override void EnemyEnter(Enemy enemy)
    {
        base.EnemyEnter(enemy);

        GameManager.Instance.DelayFunction(() => ActivateTrap(enemy), 0.1f);
    }

    private void ActivateTrap(Character target)
    {
        // The used flag is set as soon as the first activation runs, so a second entry, even one
        // already scheduled, does nothing.
        if (isUsed == true)
        {
            return;
        }

        GameManager.Instance.DelayFunction(() =>
        {
            SoundManager.PlayOneShot(target.audioSource, executeSound);
        });

        // The roll is 0 to 99, and a hit needs roll ≥ Evasion: Evasion 25 gives a 75% hit chance,
        // 0 always hits and 100 or more never does. Targets with the Undead skill always take the
        // evaded branch.
        if (Random.Range(0, 100) >= target.Evasion && target.HasSkill(SkillType.Undead) == false)
        {
            if (target.IsPlayer == true)
            {
                UIManager.Instance.WriteConsole(ConsoleType.Level, new ConsoleMessage("CONSOLE_MESSAGE_HIT_BY_TRAP", null, ConsoleMessageType.Negative), DELAY);
            }
            // The damage flash shows at once, while the console line, hit sound, status text and
            // Bleeding all wait DELAY seconds.
            target.characterVisuals.ShowTakeDamage();

            GameManager.Instance.DelayFunction(() =>
            {
                SoundManager.PlayOneShot(target.audioSource, hitSound);
            }, DELAY);

            target.characterVisuals.ShowMessage(LocalizationManager.GetTranslation(Spawner.Instance.GetStatus(StatusType.Bleeding).NameLanguageKey), !target.IsPlayer, DELAY);

            GameManager.Instance.DelayFunction(() =>
            {
                target.AddStatus(StatusType.Bleeding);
            }, DELAY);
        }
        else
        {
            if (target.IsPlayer == true)
            {
                UIManager.Instance.WriteConsole(ConsoleType.Level, new ConsoleMessage("CONSOLE_MESSAGE_EVADED_TRAP", null, ConsoleMessageType.Positive), DELAY);
            }

            GameManager.Instance.DelayFunction(() =>
            {
                SoundManager.PlayOneShot(target.audioSource, missSound);
            }, DELAY);

            target.characterVisuals.ShowMiss(DELAY);
        }

        isUsed = true;
        animator.SetTrigger("use");
    }
}
