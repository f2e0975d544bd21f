/*
 * Copies both sequences to arrays and sorts the source items by their paired keys, the i-th key
 * ordering the i-th item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public static class ICollectionExtensions
{

	public static IEnumerable<TSource> SortLike<TSource, TKey>(this ICollection<TSource> source, IEnumerable<TKey> sortOrder)
	{
		TKey[] sortOrderArr = sortOrder.ToArray();
		TSource[] sourceArr = source.ToArray();
		Array.Sort(sortOrderArr, sourceArr);
		return sourceArr;
	}

}
