/*
 * Light source that sits in a shared static list while enabled; CustomRenderer scans this list to
 * pick the lights it writes into its material. Setting Intensity, Position or LightColor stamps
 * the current frame number, which lets a renderer rewrite only the lights changed this frame. The
 * other values are read only from serialized fields.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode()]
public class VertexLight : MonoBehaviour, IGameplayBehaviour
{
    [SerializeField]
    private int lightLayer;
    private Transform transform;
    [SerializeField]
    private Color lightColor = new Color(1, 1, 1, 1);
    [SerializeField]
    private float range;
    [SerializeField]
    private float intensity;
    [SerializeField]
    private float coneAngle;
    [SerializeField]
    private float specularContribution;
    private float distanceFromCamera;

    /// <summary>
    /// Every enabled light, added in OnEnable and removed in OnDisable, kept in enable order.
    /// </summary>
    public static List<VertexLight> activeLights = new List<VertexLight>();
    /// <summary>
    /// Frame number of the last change made through a setter; starting at -1 means no light reads
    /// as changed before its first set.
    /// </summary>
    private int lightModified = -1;

    public int LightLayer { get { return lightLayer; } }
    public float DistanceFromCamera { get { return distanceFromCamera; } }
    public bool LightModifiedThisFrame { get { return Time.frameCount == lightModified; } }

    void Update()
    {
        if (Camera.main != null)
        {
            // Assigning to a Vector2 drops z, so the camera distance uses only x and y.
            Vector2 vecToCamera = Camera.main.transform.position - transform.position;
            distanceFromCamera = vecToCamera.magnitude;
        }
    }

    #region Callbacks

    public void OnLevelComplete() { }
    public void OnLevelBegan() { }
    public void ResetLevel() { }
    public void OnPlayerDeath() { }
    #endregion

    public float SpecularContribution { get { return specularContribution; } }
    public float Range { get { return range; } }
    public float Intensity
    {
        get { return intensity; }
        set { lightModified = Time.frameCount; intensity = value; }
    }
    public float ConeAngle { get { return coneAngle; } }

    public Vector3 Position
    {
        get { return transform.position; }
        set { lightModified = Time.frameCount; transform.position = value; }
    }

    public Vector3 Forward
    {
        get { return transform.forward; }
    }

    public Color LightColor
    {
        get { return lightColor; }
        set { lightModified = Time.frameCount; lightColor = value; }
    }

    void Awake()
    {
        transform = GetComponent<Transform>();
    }

    void OnEnable()
    {
        activeLights.Add(this);
    }

    void OnDisable()
    {
        activeLights.Remove(this);
    }
}
