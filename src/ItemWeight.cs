/// <summary>
/// Base of every weighted entry; weight starts at 1 unless serialized otherwise.
/// </summary>
public abstract class ItemWeight {
    public float weight = 1f;
}
