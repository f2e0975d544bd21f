/*
 * Checks three helpers: compressed text and int arrays encoded as strings both round-trip exactly,
 * the object pool hands back stored objects first in, first out before cloning its sample, and the
 * two-key dictionary creates inner maps only through its indexer.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class UtilityTests : GameTest
{
	[Fact]
	public void CompressedTextComesBackWhole()
	{
		string text = string.Join(",", Enumerable.Range(1, 300));
		Assert.Equal(text, PSUtil.decompressText(PSUtil.compressText(text)));
		Assert.Equal(new[] { 3, 1, 4 }, PSUtil.StringToIntArray(PSUtil.IntArrayToString(new[] { 3, 1, 4 })));
	}

	[Fact]
	public void PoolHandsBackStoredObjectsOldestFirstThenClonesItsSample()
	{
		var sample = new GameObject("Tile");
		var pool = new ObjectPool<GameObject>(sample);
		var a = new GameObject("a"); var b = new GameObject("b");
		pool.Store(a); pool.Store(b);

		Assert.Same(a, pool.Get());
		Assert.Same(b, pool.Get());
		var made = pool.Get();
		Assert.NotNull(made);
		Assert.NotSame(sample, made);
		// An empty pool whose sample is a string is expected to return null rather than a copy.
		Assert.Null(new ObjectPool<string>("x").Get());
	}

	[Fact]
	public void TwoKeyDictionaryMakesItsInnerMapOnFirstRead()
	{
		var map = new MultiKeyDictionary<string, int, string>();
		Assert.False(map.ContainsKey("g", 1));
		map["g"][1] = "one";

		Assert.True(map.ContainsKey("g", 1));
		Assert.False(map.ContainsKey("h", 1));
		// Single shows that the ContainsKey misses for g and h added no outer entries; only the
		// indexer did.
		Assert.Single(map);
	}
}
