// Stand-in for the ProCamera2D asset's screen transitions (Com.LuisPedroFonseca.ProCamera2D): each transition is
// logged with its colour and ends after its duration; a new one cuts the running one short.
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public class ProCamera2DTransitionsFX : MonoBehaviour
    {
        public float DurationEnter = .5f;
        public float DurationExit = .5f;
        public Color BackgroundColorEnter = Color.black;
        public Color BackgroundColorExit = Color.black;

        // The colours the transitions use, taken from the fields above by UpdateTransitionsColor.
        Color colorEnter = Color.black;
        Color colorExit = Color.black;
        string running;

        public void UpdateTransitionsColor()
        {
            colorEnter = BackgroundColorEnter;
            colorExit = BackgroundColorExit;
        }

        public void TransitionEnter()
        {
            Begin("enter", colorEnter, DurationEnter);
        }

        public void TransitionExit()
        {
            Begin("exit", colorExit, DurationExit);
        }

        void Begin(string name, Color color, float duration)
        {
            CancelInvoke("End");
            running = name;
            Debug.Log("[Transition] " + name + " " + color);
            Invoke("End", duration);
        }

        void End()
        {
            Debug.Log("[Transition] " + running + " ended");
        }
    }
}
