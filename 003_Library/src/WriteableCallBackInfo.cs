using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This class stores the metadata received from native callbacks which cannot be deciphered using meta tags
/// and need to be fired via channel..
/// </summary>
public class WriteableCallBackInfo
{
	/// <summary>
	/// List of callbacks saved from n/w latency callbacks
	/// </summary>
	public static List<WriteableCallBackInfo> listOfCallBacks;

	/// <summary>
	/// The method name with namespace to fire it as a callback.
	/// </summary>
	public string methodName;

	/// <summary>
	/// The arguments to be passed while firing this callback
	/// </summary>
	public string arguments;

	/// <summary>
	/// The identifier associated with each WriteableCallBackInfo object.The identifier is given by native team immagine :).
	/// </summary>
	public string identifier;

	/// <summary>
	/// Constructor for WriteableCallBackInfo class.
	/// </summary>
	/// <param name="callBackInfoString">Callback info string. These are formatted as methodName:arguments:identifier.</param>
	public WriteableCallBackInfo (string callBackInfoString)
	{
		// An empty string creates an object with all fields null that is not added to the list;
		// other input must hold at least two ':' separators or indexing throws
		// IndexOutOfRangeException, and any text after a third ':' is dropped.
		if (callBackInfoString != "") {
			string[] result = callBackInfoString.Split (':');
			methodName = result [0];
			arguments = result [1];
			identifier = result [2];
			// Every parsed callback registers itself, so the list fills as callbacks arrive.
			if (listOfCallBacks == null) {
				listOfCallBacks = new List<WriteableCallBackInfo>(); 
			}
			listOfCallBacks.Add (this);
		}
	}

	/// <summary>
	/// Initialises the list of callbacks if not done already
	/// </summary>
	public static void InitialiseListOfCallBacks ()
	{
		// Replaces any existing list, dropping callbacks not yet removed.
		listOfCallBacks = new List<WriteableCallBackInfo> ();
	}

	/// <summary>
	/// Gets the list of callbacks.
	/// </summary>
	/// <returns>The list of callbacks received from n/w latency callback).</returns>
	public static List<WriteableCallBackInfo> getListOfCallbacks ()
	{
		return listOfCallBacks;
	}

	/// <summary>
	/// Gets the identifier for each callback
	/// </summary>
	/// <returns>The identifier.</returns>
	public string getId ()
	{
	
		return identifier;
	}

	/// <summary>
	/// to print the identifier and methodname from callback object.
	/// </summary>
	/// <returns>The identifier and method name.</returns>
	public string printData ()
	{
		return identifier + "_" + methodName;
	}

	/// <summary>
	/// Removes the given callback IDs from queue to avoid duplicate firing.
	/// </summary>
	public static void removeGivenCallBackIdsFromQueue ()
	{
		try {
			if (listOfCallBacks != null && listOfCallBacks.Count > 0) {
				string callBacksToBeRemoved = "";
				for (int i = 0; i < listOfCallBacks.Count; i++) {
					// Builds "id1_id2_" for the native side; ids holding '_' would be ambiguous
					// there.
					callBacksToBeRemoved = callBacksToBeRemoved + listOfCallBacks [i].getId () + "_";
				}
				//remove(d) callbacks from list of callbacks.
				listOfCallBacks.Clear ();

				//Ask the native side to remove these callbacks from its queue.
				using (AndroidJavaClass jc = new AndroidJavaClass ("in.obsario.GameSpecific")) {
					// Drops the trailing '_', giving e.g. "a_b" for ids a and b. The list is
					// cleared before this call, so if the native call throws, the ids are lost and
					// only logged.
					jc.CallStatic ("removeFunctionCallFromQueue", new object[] { callBacksToBeRemoved.Substring (0, callBacksToBeRemoved.Length - 1) });

				}
			}
		} catch (System.Exception e) {
			Debug.LogError ("QALOGS-Native Exception " + e);
		}
	}
	
}
