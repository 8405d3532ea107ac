/// <summary>
/// Playable heroes; Player keys its unlock flag and Fatty's overeating heal on this.
/// </summary>
public enum HeroType
{
    Monk,
    Catgirl,
    Goth,
    Entrepreneur,
    Fatty
}
