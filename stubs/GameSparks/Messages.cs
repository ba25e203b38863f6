// Stand-in for the GameSparks SDK's UploadCompleteMessage and its GameSparksUnity component.
using System;
using GameSparks.Core;
using GameSparks.StandIn;
using UnityEngine;

namespace GameSparks.Api.Messages
{
    public class UploadCompleteMessage
    {
        public static Action<UploadCompleteMessage> Listener { get; set; }

        public GSData BaseData { get; }

        internal UploadCompleteMessage(GSData data)
        {
            BaseData = data;
        }
    }
}

public class GameSparksUnity : MonoBehaviour
{
    void Start()
    {
        Dispatcher.Run(() => GS.GameSparksAvailable?.Invoke(true));
    }
}
