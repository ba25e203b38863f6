// Stand-in for the GameSparks SDK's responses that the game reads (GameSparks.Api.Responses).
using System.Collections.Generic;
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
    public class LogEventResponse : GSTypedResponse
    {
    }

    public class UploadUrlResponse : GSTypedResponse
    {
        public string Url
        {
            get { return BaseData.GetString("url"); }
        }
    }

    public class UploadedResponse : GSTypedResponse
    {
        public string Url
        {
            get { return BaseData.GetString("url"); }
        }
    }

    public class AuthenticationResponse : GSTypedResponse
    {
        public string DisplayName
        {
            get { return BaseData.GetString("displayName"); }
        }
    }

    public class AccountDetailsResponse : GSTypedResponse
    {
        public GSData ExternalIds
        {
            get { return BaseData.GetGSData("externalIds"); }
        }
    }

    public class ListGameFriendsResponse : GSTypedResponse
    {
        public List<_Player> Friends
        {
            get { return BaseData.GetGSDataList("friends")?.ConvertAll(friend => new _Player()); }
        }

        public class _Player
        {
        }
    }
}
