/// <summary>
/// Implemented by UI that refreshes its text when the language changes.
/// </summary>
public interface IMultilingual
{
    void UpdateLanguage();
}
