/*
 * A UI node that holds a texture and a relative size, both serialized; the relative size defaults
 * to the full size, (1, 1).
 */
using UnityEngine;

public class UITextureNode : UITransformNode
{
    [SerializeField]
    private Texture2D texture;
    [SerializeField]
    private Vector2 relativeSize = new Vector2(1.0f, 1.0f);

    public Texture2D Texture
    {
        get { return texture; }
        set { texture = value; }
    }

    // the part of the size that is drawn
    public Vector2 RelativeSize
    {
        get { return relativeSize; }
        set { relativeSize = value; }
    }
}
