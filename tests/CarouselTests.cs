/*
 * Drives a ScrollRecyclerController over a ten-entry list, using a card prefab that records each
 * list index it is given. Show builds five pooled cards and fills the current, previous and next
 * slots with wraparound at both ends. Swipes step the current index, but a swipe made while a
 * scroll is still playing is ignored until enough frames have run.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CarouselTests : StateRestoringTest
{
	/// <summary>A carousel card as the recycler drives it; it notes which list entry it was given.</summary>
	public class CarouselTestCard : RecyclerElement
	{
		/// <summary>
		/// Every initialize call, in order, so the last entry is what the card shows now.
		/// </summary>
		public readonly List<string> Calls = new List<string>();
		public override void PreInitialize(int index) => Calls.Add("next " + index);
		public override void Initialize(int index) => Calls.Add("current " + index);
		public override void PostInitialize(int index) => Calls.Add("previous " + index);
	}

	/// <summary>
	/// Builds the recycler with a content rect and a card prefab parented under it; the prefab has
	/// a "Face" child, and cardDistance is set before any Show.
	/// </summary>
	private static ScrollRecyclerController Carousel()
	{
		var go = new GameObject("Carousel");
		go.AddComponent<RectTransform>();
		var recycler = go.AddComponent<ScrollRecyclerController>();
		recycler.content = new GameObject("Content").AddComponent<RectTransform>();
		recycler.content.SetParent(go.transform);
		var card = new GameObject("Card");
		card.AddComponent<RectTransform>();
		card.AddComponent<CarouselTestCard>();
		new GameObject("Face").AddComponent<RectTransform>().SetParent(card.transform);
		card.transform.SetParent(recycler.content);
		recycler.elementPrefab = card;
		recycler.cardDistance = 0.1f;
		return recycler;
	}

	/// <summary>
	/// Reads the last call recorded by the pooled card in that element slot; the slot ids come from
	/// the recycler and are not list indices.
	/// </summary>
	private static string Last(ScrollRecyclerController recycler, int element)
	{
		var calls = ((CarouselTestCard)recycler.elements[element]).Calls;
		return calls[calls.Count - 1];
	}

	[Fact]
	public void FiveRecycledCardsShowTheCurrentEntryAndItsNeighbours()
	{
		var recycler = Carousel();

		recycler.Show(10);

		Assert.Equal(5, recycler.elements.Count);
		// Index 0's neighbours wrap, so previous is 9, the list's last entry.
		Assert.Equal("current 0", Last(recycler, recycler.currentElementID));
		Assert.Equal("previous 9", Last(recycler, recycler.previousElementID));
		Assert.Equal("next 1", Last(recycler, recycler.nextElementID));
	}

	[Fact]
	public void SwipesMoveThroughTheListWrappingRoundAndWaitForTheScrollToEnd()
	{
		var recycler = Carousel();
		recycler.Show(10);

		recycler.SwipedRight();
		Assert.Equal(1, recycler.currentID);
		recycler.SwipedRight();   // still scrolling: ignored
		Assert.Equal(1, recycler.currentID);
		Assert.Equal("current 1", Last(recycler, recycler.currentElementID));

		// Twenty frames let the first scroll finish so the next swipe is taken. Two left swipes
		// then go from 1 to 0 to 9, and the neighbours become 0 and 8.
		FrameLoop.Run(20);
		recycler.SwipedLeft();
		FrameLoop.Run(20);
		recycler.SwipedLeft();

		Assert.Equal(9, recycler.currentID);
		Assert.Equal("current 9", Last(recycler, recycler.currentElementID));
		Assert.Equal("next 0", Last(recycler, recycler.nextElementID));
		Assert.Equal("previous 8", Last(recycler, recycler.previousElementID));
	}
}
