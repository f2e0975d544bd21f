/*
 * A serializable record pairing a user refid with a lastUpdate time. The constructor sets that
 * time from Util.GetCurrentTimestampInMs, and the properties simply wrap the public fields.
 */
using UnityEngine;


namespace Firebase {
[System.Serializable]
public class UserChatEntry
	{
        public string refid;
        public long lastUpdate;
    public UserChatEntry(){
        lastUpdate = Util.GetCurrentTimestampInMs();
    }

        public long LastUpdate
        {
            get
            {
                return lastUpdate;
            }
            set
            {
                lastUpdate = value;
            }
        }

        public string Refid
        {
            get
            {
                return refid;
            }
            set
            {
                refid = value;
            }
        }
    }
}
