// Stand-in for the ProCamera2D asset's camera shake (Com.LuisPedroFonseca.ProCamera2D): logs the shake.
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public class ProCamera2DShake : MonoBehaviour
    {
        public void Shake()
        {
            Debug.Log("[Shake] camera shakes");
        }
    }
}
