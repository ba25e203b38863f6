// Stand-in for the GameSparks SDK's core types: GSData, GS and the typed request/response bases.
using System;
using System.Collections.Generic;
using System.Text.Json;
using GameSparks.StandIn;

namespace GameSparks.Core
{
    // Wraps the JSON object of a response or message, as the SDK's GSData does.
    public class GSData
    {
        internal readonly IDictionary<string, object> Data;

        public GSData(IDictionary<string, object> data)
        {
            Data = data;
        }

        public string GetString(string key)
        {
            return Data.TryGetValue(key, out object value) ? value as string : null;
        }

        public int? GetInt(string key)
        {
            return Data.TryGetValue(key, out object value) && value != null ? Convert.ToInt32(value) : (int?)null;
        }

        public GSData GetGSData(string key)
        {
            return Data.TryGetValue(key, out object value) && value is IDictionary<string, object> data ? new GSData(data) : null;
        }

        public List<GSData> GetGSDataList(string key)
        {
            if (!Data.TryGetValue(key, out object value) || !(value is IList<object> list))
            {
                return null;
            }
            return new List<object>(list).ConvertAll(item => new GSData((IDictionary<string, object>)item));
        }
    }

    public static class GS
    {
        // Called with true once GameSparksUnity has started: the in-process server is always reachable.
        public static Action<bool> GameSparksAvailable { get; set; }
    }

    public abstract class GSTypedRequest<TRequest, TResponse>
        where TRequest : GSTypedRequest<TRequest, TResponse>
        where TResponse : GSTypedResponse, new()
    {
        internal readonly Dictionary<string, object> Data = new Dictionary<string, object>();

        protected GSTypedRequest()
        {
            Data["@class"] = "." + GetType().Name;
        }

        // Durable requests survive a lost connection; the in-process server never loses one.
        public TRequest SetDurable(bool durable)
        {
            return (TRequest)this;
        }

        // The server answers at the next frame, on the main thread.
        public void Send(Action<TResponse> callback)
        {
            Dispatcher.Run(() => callback(new TResponse { BaseData = new GSData(Server.Handle(Data, "." + typeof(TResponse).Name)) }));
        }
    }

    public abstract class GSTypedResponse
    {
        public GSData BaseData { get; internal set; }

        public bool HasErrors
        {
            get { return Errors != null; }
        }

        public GSData Errors
        {
            get { return BaseData.GetGSData("error"); }
        }

        public GSData ScriptData
        {
            get { return BaseData.GetGSData("scriptData"); }
        }

        public string JSONString
        {
            get { return JsonSerializer.Serialize(BaseData.Data); }
        }
    }
}
