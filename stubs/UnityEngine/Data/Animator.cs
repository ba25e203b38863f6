// Stand-in for UnityEngine's Animator: keeps its parameters; the current state comes from an AnimatorController.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public AnimatorController runtimeAnimatorController;

        // Bools are kept as 0 and 1. Kept outside the fields, which Instantiate copies, so a clone starts with none.
        static readonly ConditionalWeakTable<Animator, Dictionary<string, float>> parameters = new ConditionalWeakTable<Animator, Dictionary<string, float>>();

        Dictionary<string, float> Values() => parameters.GetOrCreateValue(this);

        public void SetBool(string name, bool value) => Values()[name] = value ? 1f : 0f;
        public bool GetBool(string name) => Values().GetValueOrDefault(name) != 0f;
        public void SetFloat(string name, float value) => Values()[name] = value;
        public float GetFloat(string name) => Values().GetValueOrDefault(name);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(runtimeAnimatorController?.Current(this));
    }

    public struct AnimatorStateInfo
    {
        readonly string name;

        internal AnimatorStateInfo(string name)
        {
            this.name = name;
        }

        public bool IsName(string name) => this.name != null && (name == this.name || name == "Base Layer." + this.name);
    }

    // The stand-in's own (not Unity API): an ordered list of states, each with the bool parameters
    // that must all be true for it; the current state is the first whose parameters hold.
    public class AnimatorController
    {
        readonly List<(string name, string[] bools)> states = new List<(string, string[])>();

        public AnimatorController State(string name, params string[] bools)
        {
            states.Add((name, bools));
            return this;
        }

        internal string Current(Animator animator)
        {
            foreach (var s in states)
            {
                if (System.Array.TrueForAll(s.bools, animator.GetBool))
                {
                    return s.name;
                }
            }
            return null;
        }
    }
}
