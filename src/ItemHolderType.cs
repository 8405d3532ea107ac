/// <summary>
/// Where an item holder sits: on the floor or on a wall.
/// </summary>
public enum ItemHolderType
{
    Floor,
    Wall
}
