/// <summary>The best-match carousel under its older name: the open BestMatchCarouselPopup (null when none is open).</summary>
public static class BestMatchCarousel
{
    public static BestMatchCarouselPopup instance => UnityEngine.Object.FindObjectOfType<BestMatchCarouselPopup>();
}
