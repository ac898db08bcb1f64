/*
 * Layer numbers used across gameplay code, held as compile-time constants so each layer has one
 * named value.
 */
using UnityEngine;

public static class Constants
{
    #region Layers
    public const int Layer_SquishyCollider = 9;
    public const int Layer_Player = 10;
    public const int Layer_Flow = 11;
    public const int Layer_SquishySurface = 12;
    public const int Layer_MosquitoNet = 13;
    public const int Layer_Rope = 14;
    #endregion Layers
}
