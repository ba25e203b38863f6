// Stand-in for DOTween's DG.Tweening.DOTween (tween manager) and its update component (headless engine for this project).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent runner;

        internal static Tweener Add(Tweener t)
        {
            if (runner == null)
            {
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenComponent>();
            }
            tweens.Add(t);
            return t;
        }

        internal static void Remove(Tween t)
        {
            t.alive = false;
            tweens.Remove(t);
        }

        // A snapshot: callbacks may add or kill tweens.
        internal static void Update(float dt)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (t.alive)
                {
                    t.Step(dt);
                }
            }
        }

        public static int Kill(object targetOrId, bool complete = false) => Each(t => t.Is(targetOrId), t => t.Kill(complete));
        public static int KillAll(bool complete = false) => Each(t => true, t => t.Kill(complete));
        /// <summary>
        /// Counts every match, even one already paused or already playing; DOTween counts only the
        /// tweens whose state changed.
        /// </summary>
        public static int Pause(object targetOrId) => Each(t => t.Is(targetOrId), t => t.playing = false);
        public static int Play(object targetOrId) => Each(t => t.Is(targetOrId), t => t.playing = true);

        static int Each(Predicate<Tween> match, Action<Tween> action)
        {
            List<Tween> found = tweens.FindAll(match);
            foreach (Tween t in found)
            {
                if (t.alive)
                {
                    action(t);
                }
            }
            return found.Count;
        }
    }

    // Advances every tween on scaled time; lives on a hidden object kept across scene loads.
    internal class DOTweenComponent : MonoBehaviour
    {
        void Update() => DOTween.Update(Time.deltaTime);
    }
}
