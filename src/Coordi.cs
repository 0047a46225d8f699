/// <summary>
/// A board cell (column, row).
/// </summary>
public struct Coordi
{
    public int col;
    public int row;

    public Coordi(int col, int row)
    {
        this.col = col;
        this.row = row;
    }
}
