/*
 * Flashes a battle item's image: ShowBattleItem stops the shared UI action queue, shows the popup,
 * then queues hiding it after the given duration, 1.2 seconds by default.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleItemPopup : UIPopup
{
    [SerializeField] private Image itemImage = null;

    public override void UpdateData()
    {
        
    }

    public override void UpdateLanguage()
    {
        
    }

    public void ShowBattleItem(CardInfo card, float duration = 1.2f)
    {
        UIManager.Instance.uiActionQueue.Stop();
        itemImage.sprite = card.image;
        Show(true);
        UIManager.Instance.uiActionQueue.Add(() =>
        {
            Hide(true);
        }, duration);
    }
}
