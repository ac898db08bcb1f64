/*
 * Converts the mouse position each frame into UI points with y measured down from the top, and
 * treats the left button as a single touch. On button down it hit-tests the node of every enabled
 * recognizer and remembers the ones hit; held movement and release go only to those, so a touch
 * stays with the recognizers it started on.
 */
using System.Collections.Generic;
using UnityEngine;

// reads the pointer each frame and hands it to the recognizers
public class UICamera : MonoBehaviour
{
    // pixels per UI point
    public static float UIScale
    {
        // A 1280-pixel-tall screen gives scale 2, so the height is always 640 points.
        get { return Screen.height / 640.0f; }
    }

    public static float UIScreenHeight
    {
        // Comes to 640 points whatever the resolution.
        get { return Screen.height / UIScale; }
    }

    // recognizers the held touch went down on
    private List<UIGestureRecognizer> touched = new List<UIGestureRecognizer>();

    void Update()
    {
        Vector3 mouse = Input.mousePosition;
        Vector2 point = new Vector2(mouse.x / UIScale, (Screen.height - mouse.y) / UIScale);

        if (Input.GetMouseButtonDown(0))
        {
            touched.Clear();
            foreach (UIGestureRecognizer recognizer in UIGestureRecognizer.Active)
            {
                if (recognizer != null && recognizer.Node != null && recognizer.Node.Contains(point))
                {
                    touched.Add(recognizer);
                }
            }

            foreach (UIGestureRecognizer recognizer in touched.ToArray())
            {
                recognizer.TouchDown(point);
            }
        }
        else if (Input.GetMouseButton(0))
        {
            foreach (UIGestureRecognizer recognizer in touched.ToArray())
            {
                // A destroyed recognizer compares equal to null in Unity, so it is skipped.
                if (recognizer != null)
                {
                    recognizer.TouchMove(point);
                }
            }
        }

        // Checked separately from the branch above, so a press and release in the same frame still
        // reach TouchUp.
        if (Input.GetMouseButtonUp(0))
        {
            foreach (UIGestureRecognizer recognizer in touched.ToArray())
            {
                if (recognizer != null)
                {
                    recognizer.TouchUp(point);
                }
            }
            touched.Clear();
        }
    }
}
