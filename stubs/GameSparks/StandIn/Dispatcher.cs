// Stand-in for the GameSparks SDK's delivery loop: answers and messages run on the main thread at the
// next frame, from the Update of a hidden object kept across scene loads.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameSparks.StandIn
{
    internal class Dispatcher : MonoBehaviour
    {
        static Dispatcher runner;
        // Each action with the frame's Time.time when it was queued: it runs in a later frame.
        static readonly Queue<(float time, Action action)> queue = new Queue<(float, Action)>();

        // Main thread only: creates the runner on first use.
        internal static void Run(Action action)
        {
            if (runner == null)
            {
                GameObject holder = new GameObject("GameSparks");
                DontDestroyOnLoad(holder);
                runner = holder.AddComponent<Dispatcher>();
            }
            Enqueue(Time.time, action);
        }

        // Any thread: runs at the runner's next Update.
        internal static void Post(Action action)
        {
            Enqueue(float.MinValue, action);
        }

        static void Enqueue(float time, Action action)
        {
            lock (queue)
            {
                queue.Enqueue((time, action));
            }
        }

        void Update()
        {
            while (true)
            {
                Action action;
                lock (queue)
                {
                    if (queue.Count == 0 || queue.Peek().time >= Time.time)
                    {
                        return;
                    }
                    action = queue.Dequeue().action;
                }
                action();
            }
        }
    }
}
