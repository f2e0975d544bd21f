using System.IO;
using UnityEngine;
using Xunit;
using ZallaVan;

public class AssetBundleLoaderTests : GameTest
{
	[Fact]
	public void LoadsNamedAssetFromNamedBundleAndCachesTheBundle()
	{
		var bundleFolder = Path.Combine(Application.streamingAssetsPath, "popupbundle");
		Directory.CreateDirectory(bundleFolder);
		File.WriteAllText(Path.Combine(bundleFolder, "greeting.txt"), "hello board");
		var reference = new AssetBundleReference<TextAsset> { BundleName = "popupbundle", AssetName = "greeting" };

		Assert.Equal("hello board", reference.GetAsset().text);
		var bundle = ObsaRioAssetLoader.Instance._assetBundles["popupbundle"];
		Assert.Equal("hello board", reference.GetAsset().text);
		Assert.Same(bundle, ObsaRioAssetLoader.Instance._assetBundles["popupbundle"]);
	}
}
