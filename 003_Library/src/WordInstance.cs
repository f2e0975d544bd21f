/*
 * WordInstance holds one word's data read from a JSONObject: the word, a note, example sentences,
 * definitions grouped by part of speech, and a pronunciation. DecodeJSON reads short keys and
 * joins multi-valued fields into strings where each item ends in "$$". The Stripped extension
 * builds a new instance that keeps only the word, the Definitions string and the definition map.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public static class WordInstanceExtensions
{
    /// <summary>
    /// Returns null for null input. Otherwise the new instance reuses the same dictionary object,
    /// so an edit made through either instance shows in both. Note, sentences and part of speech
    /// stay empty and phonetic stays null.
    /// </summary>
    public static WordInstance Stripped(this WordInstance wordInstance)
    {
        return wordInstance == null
            ? wordInstance
            : new WordInstance
            {
                Wotd = wordInstance.Wotd,
                Definitions = wordInstance.Definitions,
                PosDefMap = wordInstance.PosDefMap,
            };
    }
}

public class WordInstance
{
    /// <summary>
    /// These are the JSON keys DecodeJSON looks up. Only WORD is public.
    /// </summary>
    public const string WORD       = "wd";
    private const string NOTE      = "nt";
    private const string EXAMPLES  = "ex";
    private const string DEFINITIONS = "dfn";
    private const string DEFINITIONS_TEXT = "txt";
    private const string PART_OF_SPEECH = "pos";
    private const string PRONOUNCIATION = "prnn";

    private string wotd;
    private string note;
    private string sentences;
    private string definitions;
    private string partOfSpeech;
    private string phonetic;
    // part of speech with definition
    private Dictionary<string, string> posDefMap;

    /// <summary>
    /// The strings start empty so the appends in DecodeJSON begin from "". Phonetic is not set here
    /// and stays null until a pronunciation key is read.
    /// </summary>
    public WordInstance()
    {
        wotd = "";
        note = "";
        sentences = "";
        definitions = "";
        partOfSpeech = "";
        posDefMap = new Dictionary<string, string>();
    }

    public string Note
    {
        get
        {
            return note;
        }

        set
        {
            note = value;
        }
    }

    public string Wotd
    {
        get
        {
            return wotd;
        }
        set
        {
            wotd = value;
        }
    }
    public string Sentences
    {
        get
        {
            return sentences;
        }

        set
        {
            sentences = value;
        }
    }
    public string Definitions
    {
        get
        {
            return definitions;
        }

        set
        {
            definitions = value;
        }
    }
    public string PartOfSpeech
    {
        get
        {
            return partOfSpeech;
        }

        set
        {
            partOfSpeech = value;
        }
    }

    public Dictionary<string, string> PosDefMap
    {
        get
        {
            return posDefMap;
        }

        set
        {
            posDefMap = value;
        }
    }

    public string Phonetic
    {
        get
        {
            return phonetic;
        }

        set
        {
            phonetic = value;
        }
    }

    /// <summary>
    /// Each field is set only when its key is present, so a missing key leaves the earlier value.
    /// Sentences are appended to what is already there, so a second call adds them again.
    /// </summary>
    public void DecodeJSON(JSONObject jObj)
    {
        if (jObj.HasField(WORD))
        {
            Wotd = jObj.GetField(WORD).str;
        }

        if (jObj.HasField(NOTE))
        {
            Note = jObj.GetField(NOTE).str;
        }

        if (jObj.HasField(EXAMPLES)
            && jObj.GetField(EXAMPLES).list != null)
        {
            var sentenceObj = jObj.GetField(EXAMPLES);
            var tempCount = sentenceObj.list.Count;
            for (int i = 0; i < tempCount; i++)
            {
                // Each example gets a trailing "$$". For example, ["a","b"] gives "a$$b$$", and
                // splitting on "$$" leaves an empty last item.
                Sentences = Sentences + sentenceObj[i].str + "$$";
            }
        }

        if (jObj.HasField(DEFINITIONS)
            && jObj.GetField(DEFINITIONS).list != null)
        {
            var defObj = jObj.GetField(DEFINITIONS);
            var tempDefCount = defObj.list.Count;
            // The map is replaced whenever the definitions key holds a list, which drops any
            // earlier entries.
            PosDefMap = new Dictionary<string, string>();
            for (int i = 0; i < tempDefCount; i++)
            {
                var tempDefObj = defObj[i];
                if (tempDefObj.HasField(PART_OF_SPEECH))
                {
                    // This is overwritten for each entry that has a pos, so after the loop it
                    // holds the last such entry's value, even when that entry has no txt.
                    PartOfSpeech = tempDefObj.GetField(PART_OF_SPEECH).str;

                    if (tempDefObj.HasField(DEFINITIONS_TEXT))
                    {
                        string tempDefInserter = "";
                        // Entries that share a part of speech are joined. For example, noun "x"
                        // followed by noun "y" gives "x$$y$$".
                        if (PosDefMap.ContainsKey(PartOfSpeech))
                        {
                            tempDefInserter = PosDefMap[PartOfSpeech];
                            tempDefInserter = tempDefInserter + tempDefObj.GetField(DEFINITIONS_TEXT).str + "$$";
                            PosDefMap[PartOfSpeech] = tempDefInserter;
                        }
                        else
                        {
                            tempDefInserter = tempDefInserter + tempDefObj.GetField(DEFINITIONS_TEXT).str + "$$";
                            PosDefMap.Add(PartOfSpeech, tempDefInserter);
                        }
                    }
                }
            }
        }

        if (jObj.HasField(PRONOUNCIATION))
        {
            Phonetic = jObj.GetField(PRONOUNCIATION).str;
        }
    }
}
