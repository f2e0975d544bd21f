/*
 * Converts a dictionary of player records to one delimited string and back, so the list can travel
 * as text. Parsing rebuilds the dictionary keyed by each record's RefId, so the result has the
 * same keys as the input only if the input was keyed that way.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Library
{
    /// <summary>
    /// Holds a display name and two identifiers, all set by the constructor; the fields are public,
    /// so they can also be changed directly.
    /// </summary>
    public class PlayerInfo
    {

        public string name;
        public string fbId;
        public string refId;


        public string RefId
        {
            get
            {
                return this.refId;
            }
        }

        public string FbId
        {
            get
            {
                return this.fbId;
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }
        }

        public PlayerInfo(string name, string fbId, string refId)
        {
            this.name = name;
            this.fbId = fbId;
            this.refId = refId;
        }

        /// <summary>
        /// Writes each value as Name;FbId;RefId followed by [*], ignoring the dictionary keys; two
        /// players give "Ann;f1;r1[*]Bob;f2;r2[*]", and a null or empty dictionary gives "".
        /// </summary>
        public static string SerializePlayerInfoList(Dictionary<string, PlayerInfo> pInfoList)
        {
            StringBuilder sb = new StringBuilder();
            if(pInfoList != null)
            {
                foreach(var kvPair in pInfoList)
                {
                    PlayerInfo pInfo = kvPair.Value;
                    sb.Append(pInfo.Name);
                    sb.Append(";");
                    sb.Append(pInfo.FbId);
                    sb.Append(";");
                    sb.Append(pInfo.RefId);
                    sb.Append("[*]");
                }
            }
            return sb.ToString();
        }

        public static Dictionary<string, PlayerInfo> DeserializePlayerInfoString(string pInfoString)
        {
            Dictionary<string, PlayerInfo> pInfoDict = new Dictionary<string, PlayerInfo>();
            // Removing empty entries drops the blank piece left after the trailing [*].
            string[] strArr1 = pInfoString.Split(new string[] { "[*]" }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < strArr1.Length; i++)
            {
                // Each piece needs at least three fields, since fewer makes the index below throw.
                string[] strArr2 = strArr1[i].Split(new string[] { ";" }, StringSplitOptions.None);

                PlayerInfo playerInfo = new PlayerInfo(strArr2[0], strArr2[1], strArr2[2]);
                // When a RefId repeats, the first record is kept and later ones are skipped.
                if (!pInfoDict.ContainsKey(playerInfo.RefId))
                {
                    pInfoDict.Add(playerInfo.RefId, playerInfo);
                }
            }
            return pInfoDict;
        }
    }
}
