using System;

/// <summary>
/// One back-navigation step: a screen type and the parameters to re-show it with.
/// </summary>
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
        // Parameters stay null here, so ObjectComparer on a home entry throws if the other entry's
        // type matches.
        ScreenType = sType;
    }
    public static bool ObjectComparer(ScreenManagerHistoryEntry a, ScreenManagerHistoryEntry b)
    {
        bool areEqual = true;
        if (a.ScreenType == b.ScreenType)
        {
            if (a.Parameters.Length == b.Parameters.Length)
            {
                for (int i = 0; i < a.Parameters.Length; i++)
                {
                    // Compares by reference, so boxed value types with equal values still count as
                    // different.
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
