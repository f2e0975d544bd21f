/*
 * Shows a recycled scroll list built from the static BestMatchList of JSON objects, turning each
 * into a model from its "n", "r" and "fb" fields. On Start it records whether MpGameListV2 or
 * CreateScreen is the top screen and builds the list from the current data. It then subscribes so
 * each BestMatchListCreated event rebuilds the list, and raises BestMatchScrollStart. OnDestroy
 * removes that subscription again. When a row is shown or reused, its model is handed to the
 * BestMatchPanel on that row.
 */
using System;
using System.Collections.Generic;
using frame8.Logic.Misc.Visual.UI;
using Library;
using UnityEngine;

public class BestMatchScroll : frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter.SRIA<BestMatchParams, BestMatchPrefabHolder>
{
    public static bool initialisedScrollMainScreen = false;
    public static bool initialisedScrollCreateScreen = false;
    public static BestMatchScroll instance;
    public static List<JSONObject> BestMatchList { get; set; } = new List<JSONObject>();
    public static Action BestMatchScrollStart;
    protected override void Awake()
    {
        // Each new instance overwrites this, so the static reference always points at the most
        // recently awakened scroll.
        instance = this;
    }
    public void OnBestMatchScrollStart()
    {
        BestMatchScrollStart?.Invoke();
    }
    protected override void Start()
    {
        base.Start();

        if (PSScreenManager.IsTopTweenedScreenOfType(typeof(MpGameListV2)))
        {
            initialisedScrollMainScreen = true;
        }
        else if (PSScreenManager.IsTopTweenedScreenOfType(typeof(CreateScreen)))
        {
            initialisedScrollCreateScreen = true;
        }
        // The static event would otherwise keep a reference to this object after it is destroyed,
        // which is why OnDestroy removes the handler.
        RandomPlayersDataManager.BestMatchListCreated += MakeBestMatchPanels;
        // Building here covers data that was already filled in before this object started.
        OnItemCountChangeRequested(BestMatchList.Count, BestMatchList);
        OnBestMatchScrollStart();
    }

    protected override void OnDestroy()
    {
        RandomPlayersDataManager.BestMatchListCreated -= MakeBestMatchPanels;
        base.OnDestroy();
    }

    public void MakeBestMatchPanels()
    {
        OnItemCountChangeRequested(BestMatchList.Count, BestMatchList);
    }


    protected override BestMatchPrefabHolder CreateViewsHolder(int itemIndex)
    {
        var instance = new BestMatchPrefabHolder();
        instance.Init(_Params.itemPrefab, itemIndex, true, true);

        return instance;
    }

    protected override void UpdateViewsHolder(BestMatchPrefabHolder newOrRecycled)
    {
        var model = _Params.Data[newOrRecycled.ItemIndex];

        var p = new Library.PlayerInfo(model.name, model.fbId, model.refId);

        var ticker = newOrRecycled.root.GetComponent<BestMatchPanel>();

        // Rows whose root has no BestMatchPanel are left as they were.
        if (ticker != null)
        {
            ticker.Info = p;
            ticker.Index = newOrRecycled.ItemIndex;
            ticker.init(false);
        }
    }

    public void OnItemCountChangeRequested(int newCount, List<JSONObject> bestMatchList)
    {
        // Clearing first makes each call replace the rows instead of appending; newCount above
        // bestMatchList.Count makes the indexing below throw.
        _Params.Data.Clear();
        JSONObject jObj = null;
        for (int i = 0; i < newCount; ++i)
        {
            jObj = bestMatchList[i];
            _Params.Data.Add(CreateNewModel(i, jObj));
        }

        ResetItems(newCount, false, false);
    }

    BestMatchModel CreateNewModel(int itemIndex, JSONObject jObj)
    {
        return new BestMatchModel { name = jObj.GetField("n").str, refId = jObj.GetField("r").str, fbId = jObj.GetField("fb").str };
    }

    public void OnRemoveItemRequested()
    {
        var count = _Params.Data.Count;
        if (count == 0)
            return;

        var indexToRemoveAt = 0;
        // Removes only the first row, and the model is dropped before RemoveItems so the model
        // count matches the shown count.
        _Params.Data.RemoveAt(indexToRemoveAt);
        RemoveItems(indexToRemoveAt, 1, false, false);
    }
}
