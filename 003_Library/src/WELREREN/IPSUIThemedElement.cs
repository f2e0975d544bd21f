namespace WELREREN
{
    /// <summary>A component that restyles itself from the current theme.</summary>
    public interface IPSUIThemedElement
    {
        void OnThemedSetup();
    }
}
