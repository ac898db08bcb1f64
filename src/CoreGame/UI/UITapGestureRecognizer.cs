using UnityEngine;

// recognized when a touch goes down on the node and comes up on it
public class UITapGestureRecognizer : UIGestureRecognizer
{
    public override void TouchDown(Vector2 point)
    {
        tracking = true;
        SetState(GestureState.Possible);
    }

    public override void TouchUp(Vector2 point)
    {
        if (!tracking)
        {
            return;
        }

        tracking = false;
        SetState(Node.Contains(point) ? GestureState.Recognized : GestureState.Failed);
        SetState(GestureState.None);
    }
}
