/*
 * Exposes a UITransformNode's position as a public field that animation or the inspector can
 * change. Each LateUpdate copies onto the node only the axes whose field value differs from the
 * last value copied, so a change the node got on the other axis is kept.
 */
using UnityEngine;

public class UIAnimationFacade : AnimationFacade
{
    private UITransformNode target;
    public Vector2 position;
    private Vector2 lastPosition;

    void Awake()
    {
        target = GetComponent<UITransformNode>();

        position = target.Position;
        lastPosition = position;
    }

    void LateUpdate()
    {
        Vector2 newPosition = target.Position;

        if (position.x != lastPosition.x)
        {
            newPosition.x = position.x;
            lastPosition.x = position.x;
        }

        if (position.y != lastPosition.y)
        {
            newPosition.y = position.y;
            lastPosition.y = position.y;
        }

        target.Position = newPosition;
    }
}
