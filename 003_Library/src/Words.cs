/// <summary>
/// Outcome codes of a word check. They share the negative codes that a word list stores for a turn
/// that formed no word, so a code read back in place of a word marks a turn without a word.
/// </summary>
public static class Words
{
    public enum WordCheckResult { NOT_OWNED = -1, TRIE_NOT_FOUND = -2, NOT_VALID = -3 }
}
