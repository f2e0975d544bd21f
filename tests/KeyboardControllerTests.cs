using UnityEngine;
using Xunit;

public class KeyboardControllerTests : GameTest
{
	[Fact]
	public void FirstControllerToWakeStaysTheInstance()
	{
		KeyboardController.instance = null;
		var first = new GameObject("Keyboard").AddComponent<KeyboardController>();
		new GameObject("Another").AddComponent<KeyboardController>();

		Assert.Same(first, KeyboardController.instance);
	}
}
