/*
 * A door either finishes the level or leads back to the previous one, and the player is always
 * animated to it first.
 */
using UnityEngine;

public class DoorItem : ActiveItem
{
    [SerializeField]
    bool nextLevelDoor;

    void Start()
    {
        if (!nextLevelDoor)
        {
            // Calls ActiveItem.Use directly, so a back door starts out marked used without
            // triggering a level change.
            base.Use();
        }
    }

    protected override bool MoveNeeded
    {
        get
        {
            return true;
        }
    }

    protected override void Use()
    {
        base.Use();
        if (nextLevelDoor)
        {
            PrepareNextLevel();
        }
        else
        {
            GameManager.Instance.PreviousLevel();
        }
    }

    void PrepareNextLevel()
    {
        // At the last level the door wins the game; otherwise the end-level screen opens.
        if (GameManager.Instance.CurrentLevel.Number == GameManager.Instance.MaxLevel)
        {
            GameManager.Instance.Victory();
        }
        else
        {
            UIManager.Instance.SetScreen(ScreenType.EndLevel, false);
        }
    }
}
