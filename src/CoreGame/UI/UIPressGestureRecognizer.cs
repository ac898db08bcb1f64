using UnityEngine;

// recognized as a touch goes down on the node
public class UIPressGestureRecognizer : UIGestureRecognizer
{
    public override void TouchDown(Vector2 point)
    {
        SetState(GestureState.Recognized);
        SetState(GestureState.None);
    }
}
