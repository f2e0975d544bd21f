/*
 * Sends analytics requests to the game server and reads their replies. Each request wraps a
 * payload under "d", the "analytics" controller under "c" and an action under "a";
 * UpdateLastPlayed sends the current game object, GetRandomPlayers an empty one. ResponseHandler
 * stores the "lp" reply's data as the random opponent list.
 */
using System; 
using UnityEngine; 

	public class AnalyticsUser
	{
		public const string CONTROLLER = "analytics";

		public static void UpdateLastPlayed()
		{
			JSONObject data = Game.GetGameObject ();
			JSONObject packet = new JSONObject ();
			packet.AddField ("d", data);
			packet.AddField ("c", CONTROLLER);
			packet.AddField ("a", "updateLP");
			ConnectionWrapper.Conn.SendRequest (Constants.GAME_SERVER, packet, null, true);
		}
			
		public static void GetRandomPlayers()
		{
			JSONObject data = new JSONObject();
			JSONObject packet = new JSONObject();
			packet.AddField("d",data);
			packet.AddField ("c", CONTROLLER);
			packet.AddField("a","getLP");
			ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, packet, null, true);
		}
		
		public static void ResponseHandler(string data)
		{
			JSONObject json = new JSONObject(data);
			string context = json.GetField ("a").str;
			if (context == "lp") {
				JSONObject packet = json.GetField ("d");
				JSONObject data1  = packet.GetField ("data");
				// Backslashes are stripped before the escaped string is parsed again.
				data1 = new JSONObject(data1.str.Replace ("\\", ""));
				UIController.instance.randomOpponentList = data1;
			} else if (context == "update") {
				//Do Nothing
			}
		}
	}
