/*
 * Holds one friend record (name, email, refId, fbId, token, url, lastPlayed) and converts it
 * between three forms: a semicolon-delimited string, a JSONObject, and the Friend type. encode and
 * load(string) match fields by position, while toJson and load(JSONObject) match them by key. The
 * static helpers apply these conversions item by item to lists, and deSerialize_map keys the
 * decoded records by RefId. Implicit operators let a Friend2 be passed where a PlayerInfo is
 * expected and let a Friend be assigned to a Friend2.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Library;

[Serializable]
public class Friend2
{
	private string name;
	private string email;
	private string refId;
	private string fbId;
	private string token;
	private string url;
	/// <summary>
	/// Starts at -1, and load(Friend) sets it back to -1.
	/// </summary>
	public long lastPlayed = -1;

	public Friend2 (string name = "", string email = "", string refId = "", string fbId = "")
	{
		this.name = name;
		this.email = email;
		this.refId = refId;
		this.fbId = fbId;
	}

	public FriendListInfo getDummyFriendListInfo ()
	{
		FriendListInfo friend = new FriendListInfo (name, fbId, refId);
		return friend;
	}


	public JSONObject toJson ()
	{
		JSONObject obj = new JSONObject ();
		obj.SetField ("name", name);
		obj.SetField ("email", email);
		obj.SetField ("refId", refId);
		obj.SetField ("fbId", fbId);
		obj.SetField ("token", token);
		obj.SetField ("url", url);
		obj.SetField ("lastPlayed", lastPlayed);
		return obj;
	}

	/// <summary>
	/// Writes the seven fields in a fixed order, each followed by ';'. For example,
	/// "A;a@b;r1;f1;;;-1;" splits into eight pieces, and the last piece is empty. A null field
	/// becomes an empty piece. A ';' inside any value would shift every later field when the string
	/// is read back.
	/// </summary>
	public string encode ()
	{
		StringBuilder builder = new StringBuilder ();
		builder.Append (name + ";");
		builder.Append (email + ";");
		builder.Append (refId + ";");
		builder.Append (fbId + ";");
		builder.Append (token + ";");
		builder.Append (url + ";");
		builder.Append (lastPlayed + ";");
		return builder.ToString ();
	}

	/// <summary>
	/// Assigns each split piece to a field by its index, and ignores any piece past index 6. A
	/// shorter string leaves the remaining fields unchanged. long.Parse throws if the seventh piece
	/// is empty or not numeric.
	/// </summary>
	public void load (string encodedStr)
	{
		var arr = encodedStr.Split (';');
		for (var i = 0; i < arr.Length; i++) {
		
			var val = arr [i];

			switch (i) {
				case 0:
					name = (string)val;
					break;
				case 1:
					email = (string)val;
					break;
				case 2:
					refId = (string)val;
					break;
				case 3:
					fbId = (string)val;
					break;
				case 4:
					token = (string)val;
					break;
				case 5:
					url = (string)val;
					break;
				case 6:
					lastPlayed = long.Parse (val);
					break;
			}
		}
	}

	/// <summary>
	/// Copies only name, refId and fbId. It clears email, token and url to "" and resets lastPlayed
	/// to -1.
	/// </summary>
	public void load (Friend obj)
	{
		name = obj.Name;
		email = "";
		refId = obj.RefId;
		fbId = obj.FbId;
		token = "";
		url = "";
		lastPlayed = -1;
	}

	/// <summary>
	/// Reads each field by its key name, and lastPlayed comes from the integer value.
	/// </summary>
	public void load (JSONObject obj)
	{
		name = obj.GetField ("name").str;
		email = obj.GetField ("email").str;
		refId = obj.GetField ("refId").str;
		fbId = obj.GetField ("fbId").str;
		token = obj.GetField ("token").str;
		url = obj.GetField ("url").str;
		lastPlayed = obj.GetField ("lastPlayed").i;
	}


	public string Name {
		get {
			return name;
		}
		set {
			name = value;
		}
	}

	public string Email {
		get {
			return email;
		}
		set {
			email = value;
		}
	}

	public string RefId {
		get {
			return refId;
		}
		set {
			refId = value;
		}
	}

	public string FbId {
		get {
			return fbId;
		}
		set {
			fbId = value;
		}
	}

	public string Token {
		get {
			return token;
		}
		set {
			token = value;
		}
	}

	public string Url {
		get {
			return url;
		}
		set {
			url = value;
		}
	}

	public static List<string> serialize_str (List<Friend2> arr)
	{
		var list = new List<string> ();
		foreach (var v in arr) {
			list.Add (v.encode ());
		}
		return list;
	}

	/// <summary>
	/// Encodes the dictionary's values in key enumeration order but does not write the keys.
	/// deSerialize_map rebuilds the keys from each record's RefId.
	/// </summary>
	public static List<string> serialize_str (Dictionary<string, Friend2> temp)
	{
		var arr = new List<Friend2> ();
		foreach (var key in temp.Keys) {
			arr.Add (temp [key]);
		}
		return serialize_str (arr);
	}

	/// <summary>
	/// Keys each decoded record by its RefId, so two strings with the same refId make map.Add throw
	/// an ArgumentException.
	/// </summary>
	public static Dictionary<string, Friend2> deSerialize_map (List<string> arr)
	{
		var map = new Dictionary<string, Friend2> ();
		var list = new List<Friend2> ();
		foreach (var v in arr) {
			Friend2 _t = new Friend2 ();
			_t.load (v);
			list.Add (_t);
			map.Add (_t.RefId, _t);
		}
		return map;
	}

	public static List<Friend2> deSerialise (List<string> arr)
	{
		var list = new List<Friend2> ();
		foreach (var v in arr) {
			Friend2 _t = new Friend2 ();
			_t.load (v);
			list.Add (_t);
		}
		return list;
	}

	public static List<JSONObject> serialize (List<Friend2> arr)
	{
		var list = new List<JSONObject> ();
		foreach (var v in arr) {
			list.Add (v.toJson ());
		}
		return list;
	}

	public static List<Friend2> deSerialise (List<JSONObject> arr)
	{
		var list = new List<Friend2> ();
		foreach (var v in arr) {
			Friend2 _t = new Friend2 ();
			_t.load (v);
			list.Add (_t);
		}
		return list;
	}

	/// <summary>
	/// Hands a Friend2 to the panels and game starts that take a player info, and takes a Friend
	/// (FriendListInfo.GetDummyFriend) in as a Friend2.
	/// </summary>
	public static implicit operator PlayerInfo (Friend2 f)
	{
		return new PlayerInfo (f.Name, f.FbId, f.RefId);
	}

	/// <summary>
	/// Goes through load(Friend), so the result always has an empty email, token and url.
	/// </summary>
	public static implicit operator Friend2 (Friend f)
	{
		Friend2 _t = new Friend2 ();
		_t.load (f);
		return _t;
	}

	public static List<Friend2> deSerialise (List<Friend> arr)
	{
		var list = new List<Friend2> ();
		foreach (var v in arr) {
			Friend2 _t = new Friend2 ();
			_t.load (v);
			list.Add (_t);
		}
		return list;
	}
}
