/// <summary>
/// A drop code and its drop weight (drop_rate "code_percent").
/// </summary>
public class BlockCodeAndCount
{
    public string code;
    public int percentage;
}
