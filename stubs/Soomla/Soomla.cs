// Stand-in for the Soomla store SDK (Soomla.Store). The game names the namespace in a using
// directive but calls nothing in it; purchases go through Unity Purchasing.
namespace Soomla.Store
{
    public static class SoomlaStore { }
}
