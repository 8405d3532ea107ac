/// <summary>
/// Marks the plain saved-state classes.
/// </summary>
public interface IData
{
}
