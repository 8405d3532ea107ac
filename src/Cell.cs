/*
 * A value-type grid position with vector-style addition and subtraction and a squared length, so
 * (3, -4) has SqrMagnitude 25. Equality compares both coordinates and accepts only a boxed Cell.
 * The hash is x times 397 plus y, so (1, 0) and (0, 397) share a hash but stay unequal.
 */
using System;

/// <summary>
/// Grid coordinate of a room: x grows to the right, y upwards. Compared by value.
/// </summary>
[Serializable]
public struct Cell : IEquatable<Cell>
{
    public int x;
    public int y;

    public Cell(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public int SqrMagnitude
    {
        get { return x * x + y * y; }
    }

    public static Cell operator +(Cell a, Cell b)
    {
        return new Cell(a.x + b.x, a.y + b.y);
    }

    public static Cell operator -(Cell a, Cell b)
    {
        return new Cell(a.x - b.x, a.y - b.y);
    }

    public static bool operator ==(Cell a, Cell b)
    {
        return a.x == b.x && a.y == b.y;
    }

    public static bool operator !=(Cell a, Cell b)
    {
        return !(a == b);
    }

    public bool Equals(Cell other)
    {
        return this == other;
    }

    public override bool Equals(object obj)
    {
        return obj != null && obj.GetType() == typeof(Cell) && this == (Cell)obj;
    }

    public override int GetHashCode()
    {
        return x * 397 + y;
    }
}
