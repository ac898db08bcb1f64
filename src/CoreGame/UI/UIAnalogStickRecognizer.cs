using UnityEngine;

// follows a touch held from the node: Value is its offset in UI points (x right, y down)
public class UIAnalogStickRecognizer : UIGestureRecognizer
{
    private Vector2 start;

    public Vector2 Value { get; private set; }

    public override void TouchDown(Vector2 point)
    {
        start = point;
        Value = Vector2.zero;
        tracking = true;
        SetState(GestureState.Began);
    }

    public override void TouchMove(Vector2 point)
    {
        Vector2 value = point - start;

        if (tracking && (value.x != Value.x || value.y != Value.y))
        {
            Value = value;
            SetState(GestureState.Changed);
        }
    }

    public override void TouchUp(Vector2 point)
    {
        if (!tracking)
        {
            return;
        }

        tracking = false;
        Value = point - start;
        SetState(GestureState.Recognized);
        SetState(GestureState.None);
    }
}
