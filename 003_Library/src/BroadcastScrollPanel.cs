/*
 * Shows broadcast games in a recycled scroll list driven by the SRIA adapter. The data list holds
 * only BroadCastModel index entries, while the game info stays in scrollList. When a row is bound,
 * its BroadcastCarouselUser is initialised with the item index. Start registers the static
 * instance and fills the data once the base adapter has started.
 */
using frame8.Logic.Misc.Other.Extensions;
using frame8.Logic.Misc.Visual.UI;
using frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter;
using frame8.ScrollRectItemsAdapter.Util;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class BroadcastParams : BaseParamsWithPrefabAndData<BroadCastModel> { }
	
	
	public class BroadCastModel
	{
		public int index;
	}
	
	
	
	
	
public class BroadcastScrollPrefab : BaseItemViewsHolder
	{
		public Image profilePic;
		public Text namLetter;
		public TMP_Text name;
		public Button playButton;

		/// <summary>
		/// Looks up child components by their paths under the prefab root; the button is on the
		/// root itself.
		/// </summary>
		public override void CollectViews()
		{
			base.CollectViews();

			root.GetComponentAtPath("ProfileFrame/PlayerImage", out profilePic);
			root.GetComponentAtPath("ProfileFrame/Text", out namLetter);
			root.GetComponentAtPath("Name", out name);
			playButton = root.GetComponent<Button>();

		}
	}
	
	
	
	public class BroadcastScrollPanel : SRIA<BroadcastParams, BroadcastScrollPrefab>
{
	public static BroadcastScrollPanel instance;
	
	 public List<BroadcastGameInfo> scrollList = new List<BroadcastGameInfo>();
	   
   
	 protected override void Start()
	 {
		instance = this;
		 base.Start();
		 OnItemCountChangeRequested();
	 }

	 protected override BroadcastScrollPrefab CreateViewsHolder(int itemIndex)
	 {
		var item = new BroadcastScrollPrefab();
		 item.Init(_Params.itemPrefab, itemIndex, true, true);
	
		 return item;
	 }

	 protected override void UpdateViewsHolder(BroadcastScrollPrefab newOrRecycled)
	 {
		 var carouselUser = newOrRecycled.root.GetComponent<BroadcastCarouselUser>();
		 
		 var model = _Params.Data[newOrRecycled.ItemIndex];

		 if (carouselUser != null)
		 {
			 carouselUser.Init(newOrRecycled.ItemIndex);
		 }

	 }
	 
	 
	 
	
     public void OnItemCountChangeRequested()
     {
	     scrollList = BroadcastDataManager.GenerateBroadcastGamesList(false);
	     
	     // Drops the first generated game. This expects at least one entry, since GetRange with a
	     // count of -1 throws.
	     scrollList = scrollList.GetRange(1, scrollList.Count - 1);

	     int newCount = scrollList.Count;
	     
	     _Params.Data.Clear();
	     BroadcastGameInfo broadcastGameInfo = null;

	     for (int i = 0; i < newCount; i++)
	     {
		     broadcastGameInfo = scrollList[i];
		     _Params.Data.Add(CreateNewModel(i));
	     }
	     
	     // Rebuilds the visible rows for the new count after the data list has been refilled, so
	     // the two stay the same length.
	     ResetItems(newCount, false, false);
     }

     private BroadCastModel CreateNewModel(int itemIndex)
     {
	     return new BroadCastModel() { index = itemIndex };
     }
     
     public void OnRemoveItemRequested()
     {
	     // Nothing is removed from an empty list; otherwise the head item leaves the data and the
	     // view together.
	     if (_Params.Data.Count == 0)
	     {
		     return;
	     }

	     int removeAt = 0;

	     _Params.Data.RemoveAt(removeAt);

	     RemoveItems(removeAt, 1, false, false);
     }
}
