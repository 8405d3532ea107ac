/*
 * Debug helpers driven by inspector fields that change the running game. They give items: a Card
 * built from damagedItem with 0.5, plus each listed card. They also load a chosen level with an
 * optional seed, and add skill points, experience or a status to the active player.
 */
using I2.Loc;
using UnityEngine;

#pragma warning disable 0649

public class Testing : MonoBehaviour
{
    public StatusType status;
    public SoundEntity gameMusic;
    public CardInfo[] items;
    public int levelNumber;
    public int levelSeed;
    public int experience;
    public CardInfo damagedItem;

    public void GiveItems()
    {
        if (damagedItem != null)
        {
            GameManager.Instance.ActivePlayer.inventory.AddCard(new Card(damagedItem, 0.5f));
        }

        foreach (CardInfo card in items)
        {
            GameManager.Instance.ActivePlayer.inventory.AddCard(card);
        }
        // The level screen is redrawn so the added cards appear.
        UIManager.Instance.UpdateScreen(ScreenType.GameLevel);

        Debug.Log("Gave items to player");
    }

    public void LoadLevel()
    {
        // The requested level is clamped into 1..MaxLevel and written back to the field, so 0
        // loads and logs level 1.
        levelNumber = Mathf.Clamp(levelNumber, 1, GameManager.Instance.MaxLevel);
        LoadLevel(levelNumber);
    }
    private void LoadLevel(int number)
    {
        // A seed of 0 means no seed, and the seedless overload is used.
        if (levelSeed == 0)
        {
            GameManager.Instance.LoadCustomLevel(number);
        }
        else
        {
            GameManager.Instance.LoadCustomLevel(number, levelSeed); 
        }
        Debug.Log("Level " + levelNumber + " loaded");
    }

    public void GiveSP()
    {
        // Always adds 2 points, whatever the inspector fields hold.
        GameManager.Instance.ActivePlayer.SkillPoints += 2;

        Debug.Log("Gave " + 2 + " SP");
    }
    public void GiveExp()
    {
        GameManager.Instance.ActivePlayer.Experience += experience;

        Debug.Log("Gave " + experience + " experience");
    }

    public void GiveStatus()
    {
        GameManager.Instance.ActivePlayer.AddStatus(status);
        Debug.Log("Gave " + status);
    }

}
