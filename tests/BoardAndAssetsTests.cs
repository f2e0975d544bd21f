/*
 * Covers two things: the static pool of multiplier particle sets in BoardTileMultiplier, and
 * loading assets from named folders under streaming assets. Each pool test resets the shared queue
 * first, because it is static and would carry sets between tests. Each also gives GameController
 * the particle, flare and border templates.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class BoardAndAssetsTests : FreshStartTest
{
	[Fact]
	public void MultiplierEffectsAreMadeOnceThenReusedFromThePool()
	{
		BoardTileMultiplier.ResetParticleEffectsQueue();
		var board = GameWorld.Add<GameController>();
		board.ParticleEffect = new GameObject("Particle");
		board.TileFlare = new GameObject("Flare");
		board.TileBorder = new GameObject("Border");
		var row = new GameObject("Row");
		var tile = new GameObject("Tile");
		tile.transform.SetParent(row.transform, false);
		var otherTile = new GameObject("Other");
		otherTile.transform.SetParent(row.transform, false);

		// A new set puts the flare under the tile and the border under the tile's parent, which is
		// why the tile sits inside a row.
		var first = BoardTileMultiplier.GetParticleEffect(tile.transform, null);
		Assert.Same(tile.transform, first.flare.transform.parent);
		Assert.Same(row.transform, first.tileBorder.transform.parent);

		BoardTileMultiplier.StoreParticleEffect(first, null);
		BoardTileMultiplier.StoreParticleEffect(first, null);   // a set is pooled once
		// Storing the same set twice pools it once. The first get reuses it with its id and flare
		// and moves the particle to the new tile, so the second get must make a new set.
		var reused = BoardTileMultiplier.GetParticleEffect(otherTile.transform, null);
		var fresh = BoardTileMultiplier.GetParticleEffect(otherTile.transform, null);

		Assert.Equal(first.id, reused.id);
		Assert.Same(first.flare, reused.flare);
		Assert.Same(otherTile.transform, reused.particle.transform.parent);
		Assert.NotEqual(first.id, fresh.id);
	}

	[Fact]
	public void DestroyedPooledEffectsAreSkipped()
	{
		BoardTileMultiplier.ResetParticleEffectsQueue();
		var board = GameWorld.Add<GameController>();
		board.ParticleEffect = new GameObject("Particle");
		board.TileFlare = new GameObject("Flare");
		board.TileBorder = new GameObject("Border");
		var row = new GameObject("Row");
		var tile = new GameObject("Tile");
		tile.transform.SetParent(row.transform, false);
		var gone = BoardTileMultiplier.GetParticleEffect(tile.transform, null);
		BoardTileMultiplier.StoreParticleEffect(gone, null);
		Object.Destroy(gone.flare);
		// The frame lets the destroy take effect. A pooled set whose flare is gone is then skipped
		// and a new one is made.
		FrameLoop.RunFrame();

		var next = BoardTileMultiplier.GetParticleEffect(tile.transform, null);

		Assert.NotEqual(gone.id, next.id);
		Assert.True(next.flare != null);
	}

	[Fact]
	public void AssetsLoadFromTheirNamedBundleInStreamingAssets()
	{
		string bundle = Path.Combine(Application.streamingAssetsPath, "p1art");
		Directory.CreateDirectory(bundle);
		File.WriteAllBytes(Path.Combine(bundle, "star.png"), new byte[] { 137, 80, 78, 71 });
		File.WriteAllText(Path.Combine(bundle, "words.asset"), "{\"m_Script\":\"StringListScriptableObject\",\"arr\":[\"alpha\",\"beta\"]}");

		// Each asset is read from a file named after it in the bundle folder. A name with no file
		// gives null, and so does a bundle folder that does not exist.
		var sprite = WarsAssetLoader.LoadAsset<Sprite>(null, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "star", "p1art");
		var list = WarsAssetLoader.LoadAsset<StringListScriptableObject>(null, AssetLoader.AssetTypes.ASSET_TYPE_SCRIPTABLEOBJECT, "words", "p1art");
		var missing = WarsAssetLoader.LoadAsset(null, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "NoSuchPrefab", "p1art");

		Assert.NotNull(sprite);
		Assert.Equal(new[] { "alpha", "beta" }, list.arr);
		Assert.Null(missing);
		Assert.Null(AssetLoader.LoadAssetBundle("p1nobundle"));
	}
}
