/*
 * Holds a friend entry's name, fbId and refId, and copies those three values into a new Friend or
 * MutualFriend object on request.
 */
namespace Library
{
    public class FriendListInfo
    {

        public string name;
        public string fbId;
        public string refId;

        public string RefId { get { return refId; } }
        public string FbId { get { return fbId; } }
        public string Name { get { return name; } }

        public FriendListInfo()
        {
        }

        public FriendListInfo(string name, string fbId, string refId)
        {
            this.name = name;
            this.fbId = fbId;
            this.refId = refId;
        }

        public Friend GetDummyFriend()
        {
            // The Friend is built with empty strings and -1, then its name, fbId and refId are
            // overwritten, so only the fourth argument keeps its placeholder value.
            var friend = new Friend("", "", "", -1L);
            friend.Name = name;
            friend.FbId = fbId;
            friend.RefId = refId;
            return friend;
        }

        public MutualFriend GetMutualObj()
        {
            // Gets the same three values; any other members keep their defaults.
            var friend = new MutualFriend();
            friend.Name = name;
            friend.FbId = fbId;
            friend.RefId = refId;
            return friend;
        }

    }
}
