/*
 * Component holding a serialized array of Panel components.
 */
using UnityEngine;

public class Page : MonoBehaviour
{
    #region Fields

    [SerializeField]
    private Panel[] panels;
    #endregion
}
