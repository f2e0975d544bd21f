/*
 * Sorts items in descending order by negating their natural CompareTo result.
 */
using System;
using System.Collections.Generic;

[System.Serializable]   
public class ReverseComparer<T> : IComparer<T> where T : IComparable<T> {
     public int Compare(T obj1, T obj2) {
         return -obj1.CompareTo(obj2);
     }
}
