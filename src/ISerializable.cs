/// <summary>
/// CreateSnapshot copies the live state into the data object, GetState hands that object back and
/// SetState rebuilds from one.
/// </summary>
public interface ISerializable
{
    IData GetState();
    void SetState(IData data);
    void CreateSnapshot();
}
