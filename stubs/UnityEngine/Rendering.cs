// Stand-in for Unity's engine (UnityEngine): rendering data (meshes, materials, renderers, cameras,
// textures, particles, gizmos). Nothing is drawn. Written from the game's calls; not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] meshVertices = new Vector3[0];
        Vector3[] meshNormals = new Vector3[0];
        Vector2[] meshUv = new Vector2[0];
        Color[] meshColors = new Color[0];
        int[] meshTriangles = new int[0];

        // As in Unity, the arrays are copied in and out.
        public Vector3[] vertices { get { return Copy(meshVertices); } set { meshVertices = Copy(value); } }
        public Vector3[] normals { get { return Copy(meshNormals); } set { meshNormals = Copy(value); } }
        public Vector2[] uv { get { return Copy(meshUv); } set { meshUv = Copy(value); } }
        public Color[] colors { get { return Copy(meshColors); } set { meshColors = Copy(value); } }
        /// <summary>
        /// Unity's triangles setter refuses an array whose indices point past the vertex array and
        /// logs an error. This stub keeps any array as given, so a bad index fails only later, for
        /// example in RecalculateNormals.
        /// </summary>
        public int[] triangles { get { return Copy(meshTriangles); } set { meshTriangles = Copy(value); } }
        public Bounds bounds { get; set; }

        static T[] Copy<T>(T[] a) { return (T[])a.Clone(); }

        public void Clear()
        {
            meshVertices = new Vector3[0];
            meshNormals = new Vector3[0];
            meshUv = new Vector2[0];
            meshColors = new Color[0];
            meshTriangles = new int[0];
        }

        // Each vertex gets the normalized sum of its triangles' normals.
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[meshVertices.Length];
            for (int i = 0; i + 2 < meshTriangles.Length; i += 3)
            {
                int a = meshTriangles[i], b = meshTriangles[i + 1], c = meshTriangles[i + 2];
                Vector3 face = Vector3.Cross(meshVertices[b] - meshVertices[a], meshVertices[c] - meshVertices[a]);
                n[a] = n[a] + face;
                n[b] = n[b] + face;
                n[c] = n[c] + face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            meshNormals = n;
        }

        public void RecalculateBounds()
        {
            if (meshVertices.Length == 0)
            {
                bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Vector3 min = meshVertices[0], max = meshVertices[0];
            foreach (Vector3 v in meshVertices)
            {
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public class Material : Object
    {
        Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, Vector2> textureOffsets = new Dictionary<string, Vector2>();

        // For the start's placeholder materials.
        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            vectors = new Dictionary<string, Vector4>(source.vectors);
            colors = new Dictionary<string, Color>(source.colors);
            textureOffsets = new Dictionary<string, Vector2>(source.textureOffsets);
        }

        public void SetVector(string propertyName, Vector4 vector) { vectors[propertyName] = vector; }

        public Vector4 GetVector(string propertyName) { return vectors.GetValueOrDefault(propertyName); }

        public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }

        public void SetTextureOffset(string propertyName, Vector2 offset) { textureOffsets[propertyName] = offset; }

        public Vector2 GetTextureOffset(string propertyName) { return textureOffsets.GetValueOrDefault(propertyName); }
    }

    // Global shader properties.
    public static class Shader
    {
        static Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        static Dictionary<string, float> floats = new Dictionary<string, float>();

        public static void SetGlobalVector(string propertyName, Vector4 vector) { vectors[propertyName] = vector; }

        public static void SetGlobalFloat(string propertyName, float value) { floats[propertyName] = value; }
    }

    public class Renderer : Component
    {
        Material instance;

        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }

        // The renderer's own copy of its material, made on first use and kept.
        public Material material
        {
            get
            {
                if (instance == null || instance != sharedMaterial)
                {
                    // Unity names the copy after the source with " (Instance)" added, but this
                    // copy keeps the source's name unchanged.
                    instance = sharedMaterial == null ? new Material() : new Material(sharedMaterial);
                    sharedMaterial = instance;
                }
                return instance;
            }
        }

        // World bounds of the mesh (position and scale only), or a unit box when there is none.
        public Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                if (filter == null || filter.sharedMesh == null) return new Bounds(transform.position, Vector3.one);
                Bounds local = filter.sharedMesh.bounds;
                Vector3 size = Vector3.Scale(local.size, transform.lossyScale);
                size = new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z));
                return new Bounds(transform.TransformPoint(local.center), size);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// Unity's mesh getter gives the filter its own copy of the shared mesh on first use. This
        /// one returns the shared mesh itself, so changes made through it reach every filter that
        /// uses that mesh.
        /// </summary>
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60;

        // The first enabled camera on an active object, in creation order.
        public static Camera main
        {
            get
            {
                // Unity's Camera.main takes an enabled camera tagged MainCamera, while this stub
                // ignores tags and takes any enabled camera.
                foreach (Camera camera in Engine.Active<Camera>())
                    if (camera.enabled) return camera;
                return null;
            }
        }
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; private set; }
        public int height { get; private set; }
    }

    // Play state only: no particles are made.
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Clear() { }
    }

    // Editor-only drawing: the player never draws gizmos.
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
