/*
 * Holds one screen type and the parameters it was opened with, as an entry in the screen history;
 * ObjectComparer decides when two entries count as the same visit.
 */
using System;

public class ScreenManagerHistoryEntry
{
    public Type ScreenType;
    public object[] Parameters;

    public ScreenManagerHistoryEntry(Type sType, object[] parameters)
    {
        ScreenType = sType;
        Parameters = parameters;
    }

    public ScreenManagerHistoryEntry(Type sType)
    {
        // Parameters stay null here; ObjectComparer treats a null array as having no
        // parameters.
        ScreenType = sType;
    }
    /// <summary>
    /// Parameters are compared with object !=, which tests reference identity. Two separately boxed
    /// ints both equal to 5 therefore count as different, while the same boxed object passed twice
    /// counts as equal.
    /// </summary>
    public static bool ObjectComparer(ScreenManagerHistoryEntry a, ScreenManagerHistoryEntry b)
    {
        bool areEqual = true;
        if (a.ScreenType == b.ScreenType)
        {
            if ((a.Parameters?.Length ?? 0) == (b.Parameters?.Length ?? 0))
            {
                for (int i = 0; i < (a.Parameters?.Length ?? 0); i++)
                {
                    if (a.Parameters[i] != b.Parameters[i])
                    {
                        areEqual = false;
                        break;
                    }
                }
            }
            else
            {
                areEqual = false;
            }
        }
        else
        {
            areEqual = false;
        }

        return areEqual;
    }
}
