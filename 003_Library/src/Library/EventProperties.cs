namespace Library
{
    /// <summary>Property names of tracked events; UIController names it in a using alias and reads no member yet.</summary>
    public static class EventProperties
    {
    }
}
