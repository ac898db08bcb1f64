/*
 * Component listing its moves; each Move holds AnimatedTimeline components.
 */
using UnityEngine;

public class Panel : MonoBehaviour
{
    #region Fields
    public Move[] moves;

    #endregion
}
