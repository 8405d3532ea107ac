/// <summary>
/// Kinds of user setting: graphics, sound, UI scale and animations.
/// </summary>
public enum SettingType
{
    Blur,
    Fps,
    PowerSave,
    Sound,
    Music,
    ScaleUI,
    ScreenMode,
    GlowActiveItems,
    LootAnimation
}
