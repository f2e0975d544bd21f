/*
 * Holds one friend's name, ref id, Facebook id and last-played time. It converts that record to
 * and from a semicolon-separated string, a JSON object or a ProfileData, and the static helpers
 * encode lists or maps and decode them back, keying maps by ref id.
 */
using System;
using System.Collections.Generic;
using System.Text;

public class Friend
{
	public Friend(string name = "", string refId = "", string fbId = "", long lastPlayed = -1L)
	{
		this.name = name;
		this.refId = refId;
		this.fbId = fbId;
		this.lastPlayed = lastPlayed;
	}

	public Friend(ProfileData pd)
	{
		this.name = pd.Name;
		this.refId = pd.RefId;
		this.fbId = pd.FbId;
		this.lastPlayed = pd.LastSync;
	}

	public string Name
	{
		get
		{
			return this.name;
		}
		set
		{
			this.name = value;
		}
	}

	public string RefId
	{
		get
		{
			return this.refId;
		}
		set
		{
			this.refId = value;
		}
	}

	public string FbId
	{
		get
		{
			return this.fbId;
		}
		set
		{
			this.fbId = value;
		}
	}

	public long LastPlayed
	{
		get
		{
			return this.lastPlayed;
		}
		set
		{
			this.lastPlayed = value;
		}
	}

	public FriendType FriendType
	{
		get
		{
			return this.friendType;
		}
		set
		{
			this.friendType = value;
		}
	}

	/// <summary>
	/// Each field ends with ';', so "Ann;r1;f1;42;" splits into five parts, the last one empty.
	/// </summary>
	public string Encode()
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append(this.name + ";");
		stringBuilder.Append(this.refId + ";");
		stringBuilder.Append(this.fbId + ";");
		stringBuilder.Append(this.lastPlayed + ";");
		return stringBuilder.ToString();
	}

	public void Load(string encodedStr)
	{
		string[] array = encodedStr.Split(new char[]
		{
			';'
		});
		// Strings from Encode give five parts and take the second layout. More than five parts are
		// read with name at 0, ref id at 2, Facebook id at 3 and last-played at 6. Convert.ToInt64
		// throws on a non-numeric time.
		if (array.Length > 5)
		{
			this.name = array[0];
			this.refId = array[2];
			this.fbId = array[3];
			this.lastPlayed = Convert.ToInt64(array[6]);
			return;
		}
		this.name = array[0];
		this.refId = array[1];
		this.fbId = array[2];
		this.lastPlayed = Convert.ToInt64(array[3]);
	}

	public void Load(Friend obj)
	{
		this.name = obj.Name;
		this.refId = obj.RefId;
		this.fbId = obj.FbId;
		// The copy's last-played time is reset to -1 rather than taken from obj.
		this.lastPlayed = -1L;
	}

	public void Load(JSONObject obj)
	{
		this.name = obj.GetField("name").str;
		this.refId = obj.GetField("refId").str;
		this.fbId = obj.GetField("fbId").str;
		this.lastPlayed = obj.GetField("lastPlayed").i;
	}

	public void Load(ProfileData pd)
	{
		this.refId = pd.RefId;
		this.name = pd.Name;
		this.fbId = pd.FbId;
		this.lastPlayed = pd.LastSync;
	}

	public static List<string> SerializeToStringList(List<Friend> arr)
	{
		List<string> list = new List<string>();
		foreach (Friend friend in arr)
		{
			list.Add(friend.Encode());
		}
		return list;
	}

	public static List<string> SerializeToStringList(Dictionary<string, Friend> temp)
	{
		List<Friend> list = new List<Friend>();
		foreach (string key in temp.Keys)
		{
			list.Add(temp[key]);
		}
		return Friend.SerializeToStringList(list);
	}

	public static Dictionary<string, Friend> DeserializeToFriendMap(List<string> arr)
	{
		Dictionary<string, Friend> dictionary = new Dictionary<string, Friend>();
		List<Friend> list = new List<Friend>();
		foreach (string encodedStr in arr)
		{
			Friend friend = new Friend("", "", "", -1L);
			friend.Load(encodedStr);
			list.Add(friend);
			// Dictionary.Add throws on a repeated ref id, so the input must hold each friend once.
			dictionary.Add(friend.RefId, friend);
		}
		return dictionary;
	}

	public static List<Friend> DeserializeToFriendList(List<string> arr)
	{
		List<Friend> list = new List<Friend>();
		foreach (string encodedStr in arr)
		{
			Friend friend = new Friend("", "", "", -1L);
			friend.Load(encodedStr);
			list.Add(friend);
		}
		return list;
	}

	public static int ModifiedCompareToDecreasing(Friend obj1, Friend obj2)
	{
		if (obj1 == null || obj2 == null)
		{
			return -1;
		}
		// Negating CompareTo puts the most recent first: 10 against 5 gives -1, so 10 sorts
		// earlier. A null on either side returns -1.
		return -1 * obj1.LastPlayed.CompareTo(obj2.LastPlayed);
	}

	public static Dictionary<string, Friend> deSerialize_map(List<string> arr)
	{
		Dictionary<string, Friend> dictionary = new Dictionary<string, Friend>();
		List<Friend> list = new List<Friend>();
		foreach (string encodedStr in arr)
		{
			Friend friend = new Friend("", "", "", -1L);
			friend.Load(encodedStr);
			list.Add(friend);
			dictionary.Add(friend.RefId, friend);
		}
		return dictionary;
	}

	private string name;

	private string refId;

	private string fbId;

	/// <summary>
	/// FriendType is not written by Encode or read by any Load, so it is lost in a round trip.
	/// </summary>
	private FriendType friendType;

	private long lastPlayed = -1L;
}
