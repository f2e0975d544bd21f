using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The letter feed racks are dealt from: one entry per tile left in the bag, upper-case letters
/// and "*" for blanks. Every draw takes its tile out of the feed; the bag counts are rebuilt from
/// the feed by the game (UpdateLetterBag).
/// </summary>
[Serializable]
public class Alphabet
{
    private const string VOWELS = "AEIOU";
    private List<string> lettersFeed = new List<string>();

    public List<string> LettersFeed { get { return lettersFeed; } }

    public void UpdateLettersList(MultiPlayerGame mp)
    {
        UpdateLettersList(mp.LetterBag);
    }

    /// <summary>
    /// Refills the feed from 27 bag counts (A..Z, then blanks).
    /// </summary>
    public void UpdateLettersList(int[] letterBag)
    {
        lettersFeed = new List<string>();
        if (letterBag == null)
            return;
        for (int i = 0; i < letterBag.Length; i++)
        {
            string letter = i < 26 ? ((char)('A' + i)).ToString() : "*";
            for (int j = 0; j < letterBag[i]; j++)
                lettersFeed.Add(letter);
        }
    }

    public bool IsVowel(string letter)
    {
        return !string.IsNullOrEmpty(letter) && VOWELS.IndexOf(char.ToUpper(letter[0])) >= 0;
    }

    /// <summary>
    /// Takes one tile of this letter out of the feed; false if none is left.
    /// </summary>
    public bool ConsumeLetter(string letter)
    {
        return lettersFeed.Remove(letter.ToUpper());
    }

    /// <summary>
    /// Puts one tile of this letter back into the feed.
    /// </summary>
    public void ConsumeLetterBack(string letter)
    {
        if (!string.IsNullOrEmpty(letter))
            lettersFeed.Add(letter.ToUpper());
    }

    /// <summary>
    /// Draws a random tile. allowVowel false draws a consonant or blank; preferVowel draws a vowel
    /// one time in two; blanks are drawn only with allowBlank. When no tile fits, any tile left is
    /// drawn. Returns "" once the feed is empty.
    /// </summary>
    public string GetRandomLetter(bool allowVowel, bool preferVowel = false, bool allowBlank = false)
    {
        if (preferVowel && allowVowel && UnityEngine.Random.Range(0, 2) == 0)
        {
            string vowel = GetRandomVowel();
            if (vowel != "")
                return vowel;
        }
        return Draw(l => (allowVowel || !IsVowel(l)) && (allowBlank || l != "*"));
    }

    /// <summary>
    /// Draws a random vowel, or "" when none is left. weighted draws in proportion to the vowels
    /// left; otherwise every distinct vowel left is equally likely.
    /// </summary>
    public string GetRandomVowel(bool weighted = true)
    {
        if (weighted)
            return Draw(IsVowel, false);
        List<string> distinct = lettersFeed.Where(IsVowel).Distinct().ToList();
        if (distinct.Count == 0)
            return "";
        string vowel = distinct[UnityEngine.Random.Range(0, distinct.Count)];
        ConsumeLetter(vowel);
        return vowel;
    }

    /// <summary>
    /// Tops the rack up to 7 tiles; the drawn tiles come first, then the tiles kept.
    /// </summary>
    public string AllocateRandomLetters(string tempRack)
    {
        string drawn = "";
        while (tempRack.Length + drawn.Length < 7 && lettersFeed.Count > 0)
            drawn += GetRandomLetter(true, false, true);
        return drawn + tempRack;
    }

    /// <summary>
    /// Tops a rack up to 7 after a swap, drawn tiles first. With avoidSwapped the letters just
    /// swapped out are drawn only when nothing else is left.
    /// </summary>
    public string AllocateRandomLettersAfterSwap(string tempRack, HashSet<string> swappedTiles, bool avoidSwapped)
    {
        string drawn = "";
        while (tempRack.Length + drawn.Length < 7 && lettersFeed.Count > 0)
        {
            string letter = avoidSwapped && swappedTiles != null ? Draw(l => !swappedTiles.Contains(l), false) : "";
            drawn += letter != "" ? letter : Draw(l => true);
        }
        return drawn + tempRack;
    }

    private string Draw(Func<string, bool> filter, bool fallBackToAny = true)
    {
        List<int> candidates = new List<int>();
        for (int i = 0; i < lettersFeed.Count; i++)
            if (filter(lettersFeed[i]))
                candidates.Add(i);
        if (candidates.Count == 0)
        {
            if (!fallBackToAny || lettersFeed.Count == 0)
                return "";
            return Draw(l => true, false);
        }
        int index = candidates[UnityEngine.Random.Range(0, candidates.Count)];
        string letter = lettersFeed[index];
        lettersFeed.RemoveAt(index);
        return letter;
    }
}
