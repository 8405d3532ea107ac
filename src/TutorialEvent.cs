/// <summary>
/// Lists five tutorial events; RouletteBarSelect, valued zero, is the default.
/// </summary>
public enum TutorialEvent
{
    RouletteBarSelect,
    SkillsTreeOpened,
    LootItem,
    ItemEquipped,
    ProceedToNextLevel
}
