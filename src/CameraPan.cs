/*
 * Pans the camera over the XZ plane by mouse drag while zen mode is on or DoPan is set, keeping
 * its height at 0 and its position inside ClampBound. Leaving zen mode through OnChangeMode's
 * click event puts the camera back at the origin.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraPan : MonoBehaviour
{
    public float dragSpeed = 0.5f;
    public Vector2 ClampBound;
    public bool RestrictNegativ;

    private Vector3 dragOrigin;

    [HideInInspector]
    public bool DoPan;

    public LevelEditor LvlEdit;

    public static bool DraggingBlock = false;

    void Start()
    {
        OnChangeMode.OnClicked += ChangeVal;
    }

    private void OnDestroy()
    {
        OnChangeMode.OnClicked -= ChangeVal;
    }

    void ChangeVal()
    {
        if (!OnChangeMode.IfZen)
        {
            transform.position = Vector3.zero;
        }
    }

    void Update()
    {
        if (OnChangeMode.IfZen || DoPan)
        {
            if (Input.GetMouseButtonDown(0))
            {
                dragOrigin = Input.mousePosition;
                return;
            }

            if (Input.GetMouseButtonUp(0) && DoPan)
            {
                // On release after a pan longer than 200 pixels, the editor's selection cube is
                // updated. The frame then returns at the held-button check.
                if (Vector3.Distance(dragOrigin, Input.mousePosition) > 200)
                {
                    LvlEdit.UpdateSelectionCube();
                }
            }

            if (!Input.GetMouseButton(0)) return;

            // The offset is measured from the press point, not from the last frame, so the camera
            // keeps moving while the button is held still. For example, a 100-pixel drag on a
            // 1000-pixel-wide screen gives viewport x 0.1 and, at dragSpeed 0.5, a move of -0.05
            // each frame, opposite the drag.
            Vector3 pos = Camera.main.ScreenToViewportPoint(Input.mousePosition - dragOrigin);
            Vector3 move = new Vector3(pos.x * -dragSpeed, 0, pos.y * -dragSpeed);


            if (!DraggingBlock)
            {
                transform.Translate(move, Space.Self);

                if (RestrictNegativ)
                {
                    transform.position = new Vector3(Mathf.Clamp(transform.position.x, -2.0f, ClampBound.x), 0.0f, Mathf.Clamp(transform.position.z, -2.0f, ClampBound.y));
                } else
                {
                    transform.position = new Vector3(Mathf.Clamp(transform.position.x, -ClampBound.x, ClampBound.x), 0.0f, Mathf.Clamp(transform.position.z, -ClampBound.y, ClampBound.y));
                }
            }
        }
    }
}
