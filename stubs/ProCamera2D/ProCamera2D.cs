// Stand-in for the ProCamera2D asset's camera (Com.LuisPedroFonseca.ProCamera2D): follows its first target on X and Z,
// keeping the camera's height and the offset it had from the target at the start.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    [Serializable]
    public class CameraTarget
    {
        public Transform TargetTransform;
    }

    public class ProCamera2D : MonoBehaviour
    {
        public List<CameraTarget> CameraTargets = new List<CameraTarget>();
        public float HorizontalFollowSmoothness = .15f;
        public float VerticalFollowSmoothness = .15f;

        Vector3 offset;
        bool hasOffset;

        void LateUpdate()
        {
            if (!CameraTargets[0].TargetTransform)
                return;
            Vector3 target = CameraTargets[0].TargetTransform.position;
            Vector3 pos = transform.position;
            if (!hasOffset)
            {
                offset = pos - target;
                hasOffset = true;
            }
            // Smoothness is roughly the seconds the camera takes to catch up; 0 jumps at once.
            pos.x = Mathf.Lerp(pos.x, target.x + offset.x, Step(HorizontalFollowSmoothness));
            pos.z = Mathf.Lerp(pos.z, target.z + offset.z, Step(VerticalFollowSmoothness));
            transform.position = pos;
        }

        static float Step(float smoothness)
        {
            return smoothness > 0 ? Time.deltaTime / smoothness : 1;
        }
    }
}
