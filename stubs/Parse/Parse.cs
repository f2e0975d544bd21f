// Stand-in for the Parse SDK (namespace Parse). The game names the namespace in using directives
// but calls nothing in it.
namespace Parse
{
    public static class ParseClient { }
}
