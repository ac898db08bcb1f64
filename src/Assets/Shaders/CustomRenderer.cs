/*
 * Feeds up to four nearby VertexLight components into a per-renderer material as shader
 * properties. Each pass ranks the lights in VertexLight.activeLights that share this object's
 * light layer, keeps the four lowest scores, and writes each slot's position, forward, color and
 * packed data vector, or zeros for an empty slot. In play mode the ranking runs once on enable and
 * then each LateUpdate only when dynamic is set. In edit mode it runs every LateUpdate and
 * rewrites all four slots. Awake sets the renderer and material, which every later pass writes
 * through.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode()]
public class CustomRenderer : MonoBehaviour, IGameplayBehaviour
{
    #region Constants
    /// <summary>
    /// Number of light slots; the insertion ranking and the slot writes in FindClosestLights index
    /// 0 to 3 by hand, so this value must stay 4 unless those are rewritten too.
    /// </summary>
    private const int LIGHT_COUNT = 4;

    /// <summary>
    /// Shader property names per slot: suffix _1 belongs to slot index 0 and so on up to _4 for
    /// index 3, and SetLightData and ClearLightData map the index to these.
    /// </summary>
    private const string lightColorName1 = "VertexLightColor_1";
    private const string lightPositionName1 = "VertexLightPosition_1";
    private const string lightForwardName1 = "VertexLightForward_1";
    private const string lightDataName1 = "VertexLightData_1";

    private const string lightColorName2 = "VertexLightColor_2";
    private const string lightPositionName2 = "VertexLightPosition_2";
    private const string lightForwardName2 = "VertexLightForward_2";
    private const string lightDataName2 = "VertexLightData_2";

    private const string lightColorName3 = "VertexLightColor_3";
    private const string lightPositionName3 = "VertexLightPosition_3";
    private const string lightForwardName3 = "VertexLightForward_3";
    private const string lightDataName3 = "VertexLightData_3";

    private const string lightColorName4 = "VertexLightColor_4";
    private const string lightPositionName4 = "VertexLightPosition_4";
    private const string lightForwardName4 = "VertexLightForward_4";
    private const string lightDataName4 = "VertexLightData_4";
    #endregion Constants

    private Renderer meshRenderer;
    /// <summary>
    /// Compared with each light's LightLayer; LightLayer.All (0) on either side matches every
    /// layer.
    /// </summary>
    [SerializeField]
    private int lightLayer;

    [SerializeField]
    private Material baseMaterial;
    /// <summary>
    /// When true, lights are re-ranked every LateUpdate in play mode and scored by distance from
    /// the main camera instead of distance to these bounds minus range.
    /// </summary>
    [SerializeField]
    private bool dynamic = false;
    /// <summary>
    /// Material that receives the light properties; it is set in Awake, SetMaterial or
    /// UpdateLighting and must be non-null before FindClosestLights writes to it.
    /// </summary>
    private Material mat;

    /// <summary>
    /// The four chosen lights, lowest score first; previousLights holds the previous pass's choice
    /// so a change of selection can be detected, and lightPowers holds each slot's score.
    /// </summary>
    private VertexLight[] lights = new VertexLight[LIGHT_COUNT];
    private VertexLight[] previousLights = new VertexLight[LIGHT_COUNT];
    private float[] lightPowers = new float[LIGHT_COUNT];

    #region Callbacks

    public void OnLevelComplete() { }
    public void OnLevelBegan() { }
    public void ResetLevel() { }
    public void OnPlayerDeath() { }
    #endregion

    /// <summary>
    /// Writing through sharedMaterial means every renderer that shares m also receives this
    /// object's light values.
    /// </summary>
    public void SetMaterial(Material m)
    {
        meshRenderer.sharedMaterial = m;
        mat = meshRenderer.sharedMaterial;
    }

    void Awake()
    {
        // OnDrawGizmos sets this global back to 0 while not playing.
        Shader.SetGlobalFloat("_GlobalAmplitude", 1);
        meshRenderer = GetComponent<Renderer>();

        if (baseMaterial != null)
        {
            // A copy of baseMaterial gives this renderer its own material, so its light values do
            // not spread to other objects using baseMaterial.
            meshRenderer.sharedMaterial = new Material(baseMaterial);
            mat = meshRenderer.sharedMaterial;
        }
        else if (Application.isPlaying)
        {
            // Without a base material, Renderer.material yields a per-renderer instance; this
            // branch runs only in play mode.
            mat = meshRenderer.material;
        }
    }

    void OnEnable()
    {
        if (Application.isPlaying)
        {
            // Forced, so all four slots are written once even when four or fewer lights match or
            // the selection equals the previous one.
            FindClosestLights(true);
        }
    }

    void LateUpdate()
    {
        // Static renderers in play mode are ranked only on enable; edit mode re-runs every frame
        // so light changes show in the scene view.
        if (dynamic || !Application.isPlaying)
        {
            UpdateLighting();
        }
    }

    private void UpdateLighting()
    {
        bool updated = false;
        // In edit mode the material is rebuilt from baseMaterial on every call and the pass is
        // forced, so every slot is rewritten each frame.
        if (!Application.isPlaying)
        {
            updated = true;
            if (baseMaterial != null)
            {
                meshRenderer.sharedMaterial = new Material(baseMaterial);
                mat = meshRenderer.sharedMaterial;
            }
            else if (mat == null)
            {
                mat = meshRenderer.material;
            }
        }
        FindClosestLights(updated);
    }

    private void FindClosestLights(bool forceUpdate)
    {
        // Each pass starts from empty slots: the old choice moves to previousLights and each score
        // resets to 10000, so a light scoring 10000 or more never gets a slot.
        for (int i = 0; i < lights.Length; i++)
        {
            previousLights[i] = lights[i];
            lights[i] = null;
            lightPowers[i] = 10000f;
        }
        int activeLightCount = 0;
        List<VertexLight> activeLights = VertexLight.activeLights;
        for (int i = 0; i < activeLights.Count; i++)
        {
            VertexLight light = activeLights[i];

            // A light matches when its layer equals this renderer's layer or when either side is
            // LightLayer.All.
            if (light.LightLayer == (int)LightLayer.All || light.LightLayer == lightLayer || lightLayer == (int)LightLayer.All)
            {
                float sortPriority;
                if (dynamic)
                {
                    sortPriority = light.DistanceFromCamera;
                }
                else
                {
                    // Static score is the distance from the bounds center minus the range, so a
                    // light 10 units away with range 4 scores 6 and outranks one 7 units away with
                    // range 0.
                    sortPriority = Vector3.Distance(meshRenderer.bounds.center, light.transform.position) - light.Range;
                }
                // Counts every layer-matching light, including those that end up without a slot.
                activeLightCount++;
                // Insertion into the four sorted slots: the light goes before the first slot with
                // a higher score, later slots shift down and the old slot 3 drops out. For
                // example, scores 2, 5, 8, 10000 plus a new 4 become 2, 4, 5, 8. On a tie the
                // earlier light keeps its place.
                if (sortPriority < lightPowers[0])
                {
                    lightPowers[3] = lightPowers[2];
                    lightPowers[2] = lightPowers[1];
                    lightPowers[1] = lightPowers[0];
                    lightPowers[0] = sortPriority;

                    lights[3] = lights[2];
                    lights[2] = lights[1];
                    lights[1] = lights[0];
                    lights[0] = light;
                }
                else if (sortPriority < lightPowers[1])
                {
                    lightPowers[3] = lightPowers[2];
                    lightPowers[2] = lightPowers[1];
                    lightPowers[1] = sortPriority;

                    lights[3] = lights[2];
                    lights[2] = lights[1];
                    lights[1] = light;
                }
                else if (sortPriority < lightPowers[2])
                {
                    lightPowers[3] = lightPowers[2];
                    lightPowers[2] = sortPriority;

                    lights[3] = lights[2];
                    lights[2] = light;
                }
                else if (sortPriority < lightPowers[3])
                {
                    lightPowers[3] = sortPriority;

                    lights[3] = light;
                }
            }
        }

        // Writes happen only when the pass is forced, dynamic is set, or more than four lights
        // compete; otherwise nothing is written, even if a light changed its values.
        if (activeLightCount > LIGHT_COUNT || forceUpdate || dynamic)
        {
            bool lightsChanged = false;
            for (int i = 0; i < lights.Length; i++)
            {
                // Compares references slot by slot, so the same lights in a new order also count
                // as a change.
                if (lights[i] != previousLights[i]) lightsChanged = true;
            }
            if (lightsChanged || forceUpdate)
            {
                // An empty slot is zeroed so a light dropped from the selection stops affecting
                // the material.
                if (lights[0] != null)
                {
                    SetLightData(mat, lights[0], 0);
                }
                else
                {
                    ClearLightData(mat, 0);
                }
                if (lights[1] != null)
                {
                    SetLightData(mat, lights[1], 1);
                }
                else
                {
                    ClearLightData(mat, 1);
                }
                if (lights[2] != null)
                {
                    SetLightData(mat, lights[2], 2);
                }
                else
                {
                    ClearLightData(mat, 2);
                }
                if (lights[3] != null)
                {
                    SetLightData(mat, lights[3], 3);
                }
                else
                {
                    ClearLightData(mat, 3);
                }
            }
            else //Otherwise only update them when they're modified this frame
            {
                // Same selection as the previous pass: only slots whose light set Intensity,
                // Position or LightColor during this frame are rewritten.
                for (int i = 0; i < lights.Length; i++)
                {
                    if (lights[i] != null && lights[i].LightModifiedThisFrame)
                    {
                        SetLightData(mat, lights[i], i);
                    }
                }
            }
        }
    }

    private void SetLightData(Material m, VertexLight v, int id)
    {
        string positionName = string.Empty;
        string colorName = string.Empty;
        string forwardName = string.Empty;
        string dataName = string.Empty;

        // Maps slot index 0 to 3 onto the property names ending in _1 to _4.
        switch (id)
        {
            case 0:
                positionName = lightPositionName1;
                colorName = lightColorName1;
                forwardName = lightForwardName1;
                dataName = lightDataName1;
                break;

            case 1:
                positionName = lightPositionName2;
                colorName = lightColorName2;
                forwardName = lightForwardName2;
                dataName = lightDataName2;
                break;

            case 2:
                positionName = lightPositionName3;
                colorName = lightColorName3;
                forwardName = lightForwardName3;
                dataName = lightDataName3;
                break;

            case 3:
                positionName = lightPositionName4;
                colorName = lightColorName4;
                forwardName = lightForwardName4;
                dataName = lightDataName4;
                break;
        }

        //Set position
        m.SetVector(positionName, v.Position);
        // SetVector takes a Vector4, so position and forward are widened with w = 0.
        m.SetVector(forwardName, v.Forward);

        //Set color
        m.SetColor(colorName, v.LightColor);

        //Compute data for cone angle
        float coneData = 0;
        // Packs the cone angle into one float. Angles below 180 map linearly from -1 up to just
        // under 0, and angles from 180 upward map to 0 and above. For example, 90 gives -1 + 2 *
        // 0.25 = -0.5 and 270 gives 2 * (90 / 180) = 1; both branches give 0 at 180.
        if (v.ConeAngle < 180f)
        {
            coneData = -1f + 2f * ((v.ConeAngle) / 360f);
        }
        else
        {
            coneData = 2f * ((v.ConeAngle - 180f) / 180f);
        }
        //Set range, intensity, cone and specular contribution
        m.SetVector(dataName, new Vector4(v.Range, v.Intensity, coneData, v.SpecularContribution));
    }

    /// <summary>
    /// Zeroes every property of one slot: position, forward and the data vector become zero and the
    /// color black, so that slot's range and intensity read as 0.
    /// </summary>
    private void ClearLightData(Material m, int id)
    {
        string positionName = string.Empty;
        string colorName = string.Empty;
        string forwardName = string.Empty;
        string dataName = string.Empty;

        switch (id)
        {
            case 0:
                positionName = lightPositionName1;
                colorName = lightColorName1;
                forwardName = lightForwardName1;
                dataName = lightDataName1;
                break;

            case 1:
                positionName = lightPositionName2;
                colorName = lightColorName2;
                forwardName = lightForwardName2;
                dataName = lightDataName2;
                break;

            case 2:
                positionName = lightPositionName3;
                colorName = lightColorName3;
                forwardName = lightForwardName3;
                dataName = lightDataName3;
                break;

            case 3:
                positionName = lightPositionName4;
                colorName = lightColorName4;
                forwardName = lightForwardName4;
                dataName = lightDataName4;
                break;
        }

        //Set position
        m.SetVector(positionName, Vector3.zero);
        m.SetVector(forwardName, Vector3.zero);

        //Set color
        m.SetColor(colorName, Color.black);

        //Set range + intensity
        m.SetVector(dataName, Vector4.zero);
    }

    /// <summary>
    /// Outside play mode the global float is set to 0 whenever gizmos draw, and Awake sets it back
    /// to 1.
    /// </summary>
    void OnDrawGizmos()
    {
        if (!Application.isPlaying)
            Shader.SetGlobalFloat("_GlobalAmplitude", 0);
    }
}
