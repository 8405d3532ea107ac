/*
 * Fills one achievement row with its picture and its localized title and description. Locked
 * entries are drawn at half opacity, and locked hidden ones get a placeholder sprite and their
 * text passed through Utility.ToQuestions.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementUI : MonoBehaviour
{
    [SerializeField] private Image image = null;
    [SerializeField] private Text titleText = null;
    [SerializeField] private Text descriptionText = null;
    [SerializeField] private Sprite unknownSprite = null;

    public void Init(Achievement achievement)
    {
        bool isUnlocked = achievement.IsUnlocked;
        // An entry is masked only while it is locked, so a hidden achievement shows normally once
        // unlocked.
        bool isAchievementSecret = !isUnlocked && achievement.IsHidden;
        this.image.sprite = isAchievementSecret ? unknownSprite : achievement.Pic;
        this.image.color = new Color(1f, 1f, 1f, isUnlocked ? 1f : 0.5f);
        // The key comes from the upper-cased Id; for example, Id "first_win" looks up
        // "ACHIEVEMENT_FIRST_WIN".
        this.titleText.text = isAchievementSecret ? Utility.ToQuestions(I2.Loc.LocalizationManager.GetTranslation("ACHIEVEMENT_" + achievement.Id.ToUpper())) : I2.Loc.LocalizationManager.GetTranslation("ACHIEVEMENT_" + achievement.Id.ToUpper());
        this.titleText.color = new Color(1f, 1f, 1f, isUnlocked ? 1f : 0.5f);
        this.descriptionText.text = isAchievementSecret ?  Utility.ToQuestions(I2.Loc.LocalizationManager.GetTranslation("ACHIEVEMENT_DESCR_" + achievement.Id.ToUpper())) : I2.Loc.LocalizationManager.GetTranslation("ACHIEVEMENT_DESCR_" + achievement.Id.ToUpper());
        this.descriptionText.color = new Color(1f, 1f, 1f, isUnlocked ? 1f : 0.5f);
    }
}
