// Stand-in for the GameSparks SDK's requests that the game sends (GameSparks.Api.Requests).
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
    public class LogEventRequest : GSTypedRequest<LogEventRequest, LogEventResponse>
    {
        public LogEventRequest SetEventKey(string eventKey)
        {
            Data["eventKey"] = eventKey;
            return this;
        }

        public LogEventRequest SetEventAttribute(string key, string value)
        {
            Data[key] = value;
            return this;
        }

        public LogEventRequest SetEventAttribute(string key, long value)
        {
            Data[key] = value;
            return this;
        }
    }

    public class GetUploadUrlRequest : GSTypedRequest<GetUploadUrlRequest, UploadUrlResponse>
    {
    }

    public class GetUploadedRequest : GSTypedRequest<GetUploadedRequest, UploadedResponse>
    {
        public GetUploadedRequest SetUploadId(string uploadId)
        {
            Data["uploadId"] = uploadId;
            return this;
        }
    }

    public class FacebookConnectRequest : GSTypedRequest<FacebookConnectRequest, AuthenticationResponse>
    {
        public FacebookConnectRequest SetAccessToken(string accessToken)
        {
            Data["accessToken"] = accessToken;
            return this;
        }
    }

    public class AccountDetailsRequest : GSTypedRequest<AccountDetailsRequest, AccountDetailsResponse>
    {
    }

    public class ListGameFriendsRequest : GSTypedRequest<ListGameFriendsRequest, ListGameFriendsResponse>
    {
    }
}
