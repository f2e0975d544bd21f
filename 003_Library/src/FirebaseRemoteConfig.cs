/*
 * Loads defaults for two prediction keys into Firebase Remote Config, then fetches remote values
 * at most once per gate window and activates them, sending a tracking counter when either key
 * changes to "1" or "-1". Once Firebase is initialized, sync starts initDefaultValues; its
 * continuation calls PostSync, whose fetch continuation calls evaluateAndActivate.
 * setDefaultValues and lastFetched are static and shared by every call.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Firebase;
using Firebase.DynamicLinks;
using Firebase.Extensions;
using Firebase.RemoteConfig;
using UnityEngine;

public class FirebaseRemoteConfig
{
    /// <summary>
    /// Set only inside the SetDefaultsAsync continuation; while it is false, sync keeps starting
    /// the defaults step.
    /// </summary>
    static bool setDefaultValues=false;
    public static void initDefaultValues()
    {
        Dictionary<string, object> tmp = new Dictionary<string, object>();
        // Both keys default to "0", so a key the server does not supply reads "0", a value
        // evaluateAndActivate never tracks.
        tmp.Add(FirebasePredictions.d10PlusKey,"0");
        tmp.Add(FirebasePredictions.d3PlusKey,"0");
        Firebase.RemoteConfig.FirebaseRemoteConfig.DefaultInstance.SetDefaultsAsync(tmp).ContinueWithOnMainThread(task => {
            setDefaultValues=true;
          PostSync();
        });
    }
    public static void sync()
    {
        // Before Firebase is initialized this does nothing, and after defaults are set it also
        // does nothing.
        if(!FirebaseDynamicLink.firebaseInitialized)
        {
        }
        else
        {
            if(!setDefaultValues)
            {
                initDefaultValues();
            }
        }
    }
    /// <summary>
    /// Timestamp of the last started fetch, -1 before any; it is stamped before the fetch runs, so
    /// a failed fetch still counts for the next gate check.
    /// </summary>
    public static long lastFetched = -1L;
    public static void PostSync()
    {
        int seconds = 0;
        int minutes = 0;
        seconds = 30;
        minutes = 0;

        // The window is 0*60+30 = 30 seconds, the same span later passed to FetchAsync as the
        // cache age.
        bool passed = PSUtil.passesBasicSyncChecks(lastFetched, ((minutes * 60) + seconds));

        if(!passed)
        {
            return;
        }


        lastFetched = PSUtil.GetCurrentTimestamp();


        TimeSpan secondsToCache = new TimeSpan(0, minutes, seconds);
        Task fetchTask =
        Firebase.RemoteConfig.FirebaseRemoteConfig.DefaultInstance.FetchAsync(secondsToCache);

        fetchTask. ContinueWith(task => {
            if (task. IsCanceled)
            {
                Debug.LogWarning("Firebase remote config cancelled");
            }else
            if (task. IsFaulted)
            {
                Debug.LogWarning(string.Format("Firebase remote config faulted {0}", task. Exception.ToString()));
            }
            ConfigInfo info = Firebase.RemoteConfig.FirebaseRemoteConfig.DefaultInstance.Info;
                // Only Success activates; Failure and Pending leave the previously active values
                // in place.
                switch (info.LastFetchStatus) {
    case LastFetchStatus.Success:
        evaluateAndActivate();
            break;
    case LastFetchStatus.Failure:
      break;
    case LastFetchStatus.Pending:
      break;
  }

        });
    }

    public static void evaluateAndActivate()
    {
        Debug.Log(FirebasePredictions.d10PlusKey +" = "+ Firebase.RemoteConfig.FirebaseRemoteConfig.DefaultInstance.GetValue(FirebasePredictions.d10PlusKey).StringValue);
        // Snapshot of every key's value before activation, compared afterwards to find keys whose
        // value changed or that newly appeared.
        Dictionary<string, string> oldValues = new Dictionary<string, string>();
        IEnumerable<string> allKeys = Firebase.RemoteConfig.FirebaseRemoteConfig.DefaultInstance.Keys;
        foreach( string key in allKeys)
        {
            oldValues.Add(key,Firebase.RemoteConfig.FirebaseRemoteConfig.DefaultInstance.GetValue(key).StringValue);
        }
        // The values below are read once ActivateAsync has completed, so they are the activated
        // ones.
        Firebase.RemoteConfig.FirebaseRemoteConfig.DefaultInstance.ActivateAsync().ContinueWithOnMainThread(activateTask => {

        allKeys=Firebase.RemoteConfig.FirebaseRemoteConfig.DefaultInstance.Keys;
        foreach( string key in allKeys)
        {
            bool trackIt=false;
            string newValue=Firebase.RemoteConfig.FirebaseRemoteConfig.DefaultInstance.GetValue(key).StringValue;
            if(oldValues.ContainsKey(key))
            {
                if(oldValues[key]!=newValue)
                {
                    trackIt=true;
                }
            }
            else
            {
                trackIt=true;
            }
            if(trackIt)
            {
                // Only the two prediction keys are reported, and only when the new value is "1" or
                // "-1"; any other change is ignored.
                if(key==FirebasePredictions.d10PlusKey||key==FirebasePredictions.d3PlusKey)
                {
                    if(newValue=="1"||newValue=="-1")
                    {
                        Track.TrackCounter(
                            "fb_config",
                            key,
                            newValue,
                            "",
                            "",
                            "",
                            "",
                            "",
                            ""
                        );

                    }
                }
            }
        }
        });
    }
}
