/// <summary>
/// Pairs one string with one integer in public fields.
/// </summary>
public class StringIntPair
{
    public string s0;
    public int i1;
    public StringIntPair(string val0, int val1)
    {
        s0 = val0;
        i1 = val1;
    }
}
