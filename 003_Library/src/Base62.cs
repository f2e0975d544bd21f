using System.Text;

/// <summary>Writes numbers in base 62 (digits 0-9, a-z, A-Z), most significant digit first.</summary>
public static class Base62
{
    private const string DIGITS = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";

    /// <summary>A negative value is written as its unsigned 32-bit pattern.</summary>
    public static string ToBase62(int value)
    {
        uint v = unchecked((uint)value);
        if (v == 0) return "0";
        StringBuilder sb = new StringBuilder();
        while (v > 0)
        {
            sb.Insert(0, DIGITS[(int)(v % 62)]);
            v /= 62;
        }
        return sb.ToString();
    }
}
