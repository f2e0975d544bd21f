/*
 * Parses one puzzle from a comma-separated line with at least five fields, in this order: the
 * correct choice, three wrong choices and the rack. The option lookups start empty.
 */
using System.Collections.Generic;

public class SpellTestPuzzle {
    public string correctChoice;
    public List<string> wrongChoices;
    public string rack;
    public Dictionary<string, SpellTestOption> wrongChoicesComp;
    public SpellTestOption correctChoiceComp;

    public SpellTestPuzzle(string puzzle) {
        var splitted = puzzle.Split(',');
        correctChoice = splitted[0];
        wrongChoices = new List<string> { splitted[1], splitted[2], splitted[3] };
        rack = splitted[4];
        wrongChoicesComp = new Dictionary<string, SpellTestOption>();
    }
}
