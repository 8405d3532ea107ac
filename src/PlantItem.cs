/*
 * A food item that grows over level turns and can be harvested into a card. Grow sets the sprite
 * for the stage reached from the turns elapsed since spawnTurnNum; it runs on loading, on every
 * level turn and on use. Harvesting needs the last stage and then removes the item for good.
 */
using UnityEngine;

public class PlantItem : ActiveItem
{
    [SerializeField]
    private Sprite[] plantSprites;

    [SerializeField]
    private int[] plantGrowNumbers;

    [SerializeField]
    private CardInfo harvestCard;

    public override void SetState(IData _data)
    {
        base.SetState(_data);
        // Growth is recomputed after loading so the sprite matches the current turn.
        Grow();
    }

    protected override bool MoveNeeded { get { return true; } }
    public override bool IsFood { get { return true; } }
    public override bool IsTurnBased { get { return true; } }

    public override void OnLevelTurn()
    {
        Grow();
    }

    protected override void Use()
    {
        // Harvesting removes the item from the room, adds the card, unsubscribes the turn handler
        // and destroys the object, so it can happen only once.
        if (Grow() == true)
        {
            GameManager.Instance.eventsTracker.OnGatherPlant();
            SoundManager.PlayOneShot(GameManager.Instance.ActivePlayer.audioSource, OnUseSound);
            UIManager.Instance.WriteConsole(new ConsoleMessage("CONSOLE_MESSAGE_PLANT_HARVESTED", null, ConsoleMessageType.Positive));
            GameManager.Instance.ActivePlayer.LocationRoom.RemoveItem(this);
            GameManager.Instance.ActivePlayer.inventory.AddCard(harvestCard);
            GameManager.Instance.onLevelTurnWasMade -= OnLevelTurn;
            if (putByPlayer == true)
            {
                GameManager.Instance.UnlockAchievement("gardener");
            }
            Destroy(gameObject);
        }
        else
        {
            UIManager.Instance.WriteConsole(new ConsoleMessage("CONSOLE_MESSAGE_PLANT_NOT_GROWN", null, ConsoleMessageType.Negative));
        }
    }

    private bool Grow()
    {
        // Once the last sprite is shown the plant counts as grown and is not recomputed.
        if (spriteRenderers[0].sprite == plantSprites[plantSprites.Length - 1])
        {
            return true;
        }

        int growthProgress = GameManager.Instance.TurnNumber - spawnTurnNum;
        // Stage durations are subtracted in turn. With durations 2 and 3 and 4 turns elapsed: 4 -
        // 2 = 2, then 2 - 3 = -1, so sprite 1 is shown and false is returned. With 5 turns: 3,
        // then 0, which is not below 0, so the last sprite is shown and true is returned. This
        // needs at least one more sprite than there are durations.
        for (int i = 0; i < plantGrowNumbers.Length; i++)
        {
            growthProgress -= plantGrowNumbers[i];
            if (growthProgress < 0)
            {
                spriteRenderers[0].sprite = plantSprites[i];
                return false;
            }
        }
        spriteRenderers[0].sprite = plantSprites[plantSprites.Length - 1];
        return true;
    }
}
