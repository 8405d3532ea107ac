/// <summary>
/// Lists four sound categories; Ambient comes first, so it is the default.
/// </summary>
public enum SoundType
{
    Ambient,
    Music,
    SFX,
    UI
}
