/*
 * Holds analytics event requests until Firebase reports that it is ready, then replays them.
 * FireFirebaseEvent checks FirebaseDynamicLink.firebaseInitialized and, while it is false, appends
 * the event name and single-event flag to the shared static queue and returns false.
 * FireEventsPostInitialization walks that queue, sends each entry through FireFirebaseEvent again,
 * and then empties it. Every path through FireFirebaseEvent returns false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Library
{
    public class FirebaseEvents
    {
        /// <summary>
        /// Shared by every caller. Only the name and the single_event flag are kept, so any
        /// parameters passed to FireFirebaseEvent are not queued.
        /// </summary>
        public static List<KeyValuePair<string, bool>> eventsToFire = new List<KeyValuePair<string, bool>>();

        public static void FireFirebaseLevelComplete(int turn)
        {
            try
            {
                

            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }
        }

        public static void FireFirebaseLogin()
        {
            try
            {
                
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }
        }
     
        public static bool FireFirebaseEvent(string eventName, bool single_event = false, params object[] parameters)
        {
            if(!FirebaseDynamicLink.firebaseInitialized)
            {
                eventsToFire.Add(new KeyValuePair<string, bool>(eventName, single_event));
                Debug.LogWarning("Still initializing firebase");

                return false;
            }
            try
            {
                

            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                return false;
            }

            return false;
        }

        public static void FireEventsPostInitialization()
        {
            // Call this only once firebaseInitialized is true. Otherwise each replayed call
            // appends to eventsToFire during this foreach, and changing a List<T> while
            // enumerating it throws.
            foreach(KeyValuePair<string, bool> evt in eventsToFire)
            {
                FireFirebaseEvent(evt.Key, evt.Value);
            }

            // Cleared after the loop so the replayed entries are not sent again on a later call.
            eventsToFire.Clear();
        }
    }
}
