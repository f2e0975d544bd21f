/*
 * Joins each element's string form with commas and no trailing comma. An empty list gives an empty
 * string, and null elements become empty slots.
 */
using System.Collections.Generic;
using System.Linq;
using System;

public static class ListExtensions
{
    public static string ToCommaSeparatedString<T>(this List<T> list)
    {
        string tmp = "";

        if (list.Count < 1)
        {
            return tmp;
        }

        foreach (T ele in list)
        {
            tmp = tmp + ele + ",";
        }

        if (tmp.Length > 0)
        {
            tmp = tmp.Remove(tmp.Length - 1);
        }
        return tmp;
    }
}
