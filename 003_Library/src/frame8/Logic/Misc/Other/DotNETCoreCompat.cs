/*
 * Helpers that map any IEnumerable through a converter into a new List or array, reading the
 * source once and keeping its order.
 */
using System;
using System.Collections.Generic;

namespace frame8.Logic.Misc.Other
{
    public static class DotNETCoreCompat
    {
        public static List<TOut> ConvertAll<TIn, TOut>(IEnumerable<TIn> objects, Func<TIn, TOut> converter)
        {
            List<TOut> wlist = new List<TOut>();
            foreach (TIn wsItem in objects)
                wlist.Add(converter.Invoke(wsItem));
            return wlist;
        }

        public static TOut[] ConvertAllToArray<TIn, TOut>(IEnumerable<TIn> objects, Func<TIn, TOut> converter)
        {
            // Builds the list first, then copies it into an array.
            return ConvertAll(objects, converter).ToArray();
        }
    }
}
