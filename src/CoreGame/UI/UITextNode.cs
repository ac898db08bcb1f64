/*
 * A UI node that holds a serialized string exposed through Text.
 */
using UnityEngine;

public class UITextNode : UITransformNode
{
    [SerializeField]
    private string text;

    public string Text
    {
        get { return text; }
        set { text = value; }
    }
}
