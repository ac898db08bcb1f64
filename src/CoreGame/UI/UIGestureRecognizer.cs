/*
 * Base class for touch recognizers: enabling one adds it to the shared Active list that UICamera
 * hit-tests, and disabling it removes it. Subclasses implement TouchDown and optionally TouchMove
 * and TouchUp, and report progress through SetState, which raises the matching event with Id.
 * Disabling mid-touch cancels and then returns to None, so listeners still see an end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// base of the recognizers: UICamera hands touches to the enabled ones
public abstract class UIGestureRecognizer : MonoBehaviour
{
    // recognizers that are enabled on active objects
    public static readonly List<UIGestureRecognizer> Active = new List<UIGestureRecognizer>();

    public int Id { get; set; }
    public GestureState State { get; private set; }

    public event Action<int> OnGestureBegan;
    public event Action<int> OnGestureChanged;
    public event Action<int> OnGestureRecognized;
    public event Action<int> OnGestureFailed;
    public event Action<int> OnGestureCanceled;

    // true between a touch down on this recognizer and its end
    protected bool tracking;

    public UITransformNode Node
    {
        // Looked up on every access; it is null when the object has no UITransformNode, and
        // UICamera skips such recognizers.
        get { return GetComponent<UITransformNode>(); }
    }

    protected virtual void OnEnable()
    {
        Active.Add(this);
    }

    protected virtual void OnDisable()
    {
        Active.Remove(this);

        // Without this, a listener would see a gesture begin with no end.
        if (tracking)
        {
            tracking = false;
            SetState(GestureState.Canceled);
            SetState(GestureState.None);
        }
    }

    public abstract void TouchDown(Vector2 point);

    public virtual void TouchMove(Vector2 point)
    {
    }

    public virtual void TouchUp(Vector2 point)
    {
    }

    // sets the state and raises its event
    protected void SetState(GestureState state)
    {
        State = state;

        Action<int> handler = null;
        // None and Possible raise no event; they only change State.
        switch (state)
        {
            case GestureState.Began: handler = OnGestureBegan; break;
            case GestureState.Changed: handler = OnGestureChanged; break;
            case GestureState.Recognized: handler = OnGestureRecognized; break;
            case GestureState.Failed: handler = OnGestureFailed; break;
            case GestureState.Canceled: handler = OnGestureCanceled; break;
        }

        if (handler != null)
        {
            handler(Id);
        }
    }
}
