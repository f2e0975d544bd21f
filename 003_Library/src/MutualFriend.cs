/*
 * A friend that also carries a mutual ref id, encoded as a fifth semicolon-separated field after
 * the base fields.
 */
using System;
using System.Collections.Generic;
using System.Text;

public class MutualFriend : Friend
{
	public string MutualRefId
	{
		get
		{
			return this.mutualRefId;
		}
		set
		{
			this.mutualRefId = value;
		}
	}

	/// <summary>
	/// Declared with new, so it hides Friend.Encode: a MutualFriend used through a Friend reference
	/// encodes without the mutual ref id.
	/// </summary>
	public new string Encode()
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append(this.Name + ";");
		stringBuilder.Append(this.RefId + ";");
		stringBuilder.Append(this.FbId + ";");
		stringBuilder.Append(this.LastPlayed + ";");
		stringBuilder.Append(this.mutualRefId + ";");
		return stringBuilder.ToString();
	}

	public static List<string> SerializeToStringList(List<MutualFriend> arr)
	{
		List<string> list = new List<string>();
		foreach (MutualFriend mutualFriend in arr)
		{
			list.Add(mutualFriend.Encode());
		}
		return list;
	}

	public static List<MutualFriend> DeserializeToMutualFriendList(List<string> arr)
	{
		List<MutualFriend> list = new List<MutualFriend>();
		foreach (string encodedStr in arr)
		{
			MutualFriend mutualFriend = new MutualFriend();
			mutualFriend.Load(encodedStr);
			list.Add(mutualFriend);
		}
		return list;
	}

	public new void Load(string encodedStr)
	{
		string[] array = encodedStr.Split(new char[]
		{
			';'
		});
		// Encode output splits into six parts and takes the second layout. More than six parts are
		// read in the wider layout, with the mutual ref id at 7.
		if (array.Length > 6)
		{
			this.Name = array[0];
			this.RefId = array[2];
			this.FbId = array[3];
			this.LastPlayed = Convert.ToInt64(array[6]);
			this.mutualRefId = array[7];
			return;
		}
		this.Name = array[0];
		this.RefId = array[1];
		this.FbId = array[2];
		this.LastPlayed = Convert.ToInt64(array[3]);
		this.mutualRefId = array[4];
	}

	private string mutualRefId;
}
