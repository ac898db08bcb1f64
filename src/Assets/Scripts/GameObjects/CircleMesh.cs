/*
 * Builds and animates a squashable disc mesh. BuildMeshFromEditor sizes the disc from the
 * SphereCollider radius and creates a centre vertex plus rings of vertices along evenly spaced
 * radial slices. It also records each slice's vertex indices and radius fractions in the static
 * sliceData table. At runtime SetSquishPosition sets a squish direction and target depth, and
 * LateUpdate springs the current depth toward that target, rewriting each vertex's x and y along
 * its slice while keeping its z. A physics step in the same frame resets the target to 1, so the
 * squish must be requested again every step to last.
 */
using UnityEngine;

public class CircleMesh : MonoBehaviour, IGameplayBehaviour {
		public void OnLevelComplete ()
		{
		}
		
		public void OnLevelBegan ()
		{
		}
		
		public void ResetLevel ()
		{
		}
		
		public void OnPlayerDeath ()
		{
		}

	/// <summary>
	/// With 5 rings and 60 slices the mesh has 1 + 5*60 = 301 vertices.
	/// </summary>
	private const int rings = 5;
	private const int slices = 60;
	private MeshFilter meshFilter;
	private const float scale = 0.75f;

	[SerializeField]
	private Mesh mesh;

	private SphereCollider sc;

	/// <summary>
	/// Serialized so LateUpdate can deform the vertices built in the editor, since Start builds
	/// nothing at runtime.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	private Vector3[] vertices;

	private const float offset = (4f/3f);

	private Vector2[] uvs;

	private int[] triangles;

	/// <summary>
	/// Static, so every CircleMesh shares one table: entry idx holds the unit direction of slice
	/// idx and, per ring, the vertex index and the radius as a fraction of cellSize.
	/// </summary>
	private static MeshSlice[] sliceData;

	private float squishVelocity = 0f;

	private float targetSquishDistance = 1f;

	private float squishDistance = 1f;

	private Vector2 squishVector;

	private bool isSquished = false;

	[HideInInspector]
	[SerializeField]
	private float cellSize = 1f;

	public void SetSquishPosition(Vector3 p) {
			// The offset is measured in cell units, and its length, clamped to 0..1, becomes the
			// target depth; a point 0.5 cellSize away gives 0.5.
			squishVector = (p - transform.position) / cellSize;
			targetSquishDistance = Mathf.Clamp01(squishVector.magnitude);
			isSquished = true;
	}
	
	void Start () 
	{

	}

	public void BuildMeshFromEditor() 
	{
		sc = GetComponent<SphereCollider>();
		// Must run before BuildMesh, which scales ring radii by cellSize; a collider radius of 0.9
		// gives a cellSize of 1.
		cellSize = sc.radius / 0.9f;
		BuildMesh();
		meshFilter = GetComponent<MeshFilter>();
		meshFilter.mesh = mesh;
	}

	void FixedUpdate () 
	{
		lastFixedFrame = Time.frameCount;
	}

	void LateUpdate ()
	{
		// Skips the vertex rewrite once the spring has settled on the target.
		if (squishDistance != targetSquishDistance) {
				
				squishDistance = Smoothing.SpringSmooth (squishDistance, targetSquishDistance, ref squishVelocity, 0.15f, Time.deltaTime);

				squishVector = squishVector.normalized;

				for (int idx = 0; idx < slices; ++idx) {
						float vBias = 1f;
						if (isSquished) {
								// Each slice is weighted by its alignment with the squish
								// direction: a dot of 0 gives cos(pi) = -1, and a dot of -1 or 1
								// gives about 0.71. vBias then blends squishDistance with 1 by
								// that weight.
								float dotValue = Vector2.Dot (sliceData [idx].sliceVector, squishVector);
								dotValue = Mathf.Cos (Mathf.PI * (3f / 4f) * Mathf.Abs (dotValue + offset));
								vBias *= squishDistance * dotValue + (1f - dotValue);
						}
		
						for (int r = 0; r < sliceData[idx].vertices.Length; ++r) {
								int vertIndex = sliceData [idx].vertices [r];
								// Dividing by cellSize restores the stored fraction, and its
								// square scales the bias, so the inner rings barely move while the
								// rim gets the full bias. The inner ring, at sin(18°) ≈ 0.31, gets
								// about 10% of it.
								float originalDistance = cellSize * sliceData [idx].distances [r];
								float distance = originalDistance / cellSize;
								distance *= distance;
								distance = vBias * distance + (1f - distance);

								// Only x and y are rewritten; z keeps the dome depth from
								// BuildMesh.
								vertices [vertIndex] = new Vector3 (distance * sliceData [idx].sliceVector.x * originalDistance,
															 distance * sliceData [idx].sliceVector.y *originalDistance, vertices [vertIndex].z);
						}
				}

				mesh.vertices = vertices;
		}
		
		// Resetting after the vertex update lets a squish set during this frame's physics take
		// effect once, after which it relaxes unless it is set again.
		if (lastFixedFrame == Time.frameCount) {
			targetSquishDistance = 1f;
		}
	}

	private int lastFixedFrame = -1;

	static CircleMesh ()
	{
		// Fills sliceData before any instance exists. Vertex numbering starts at 1 to skip the
		// centre vertex, matching BuildMesh.
		BuildSlices();
	}

	private static void BuildSlices()
	{
		sliceData = new MeshSlice[slices];
		for (int idx = 0; idx < slices; ++idx) {
				sliceData [idx] = new MeshSlice ();
				sliceData [idx].vertices = new int[rings];
				sliceData [idx].distances = new float[rings];
		}

		int vertexCount = 0;

		++vertexCount;
		for (int r = 0; r < rings; ++r) 
		{
				float vertexLength = ((float)(r+1)/(float)(rings));
				float linearLength = Mathf.Sin (Mathf.PI / 2f * vertexLength);
				
				for (int idx = 0; idx < slices; ++idx) 
				{
						float angle = (float)idx / (float)slices;
						
						angle = 2f * Mathf.PI * angle;
						Vector2 vertex = new Vector2 (Mathf.Sin (angle), Mathf.Cos (angle));
						
						sliceData [idx].vertices [r] = vertexCount;
						sliceData [idx].distances [r] = linearLength;
						sliceData [idx].sliceVector = vertex;
						++vertexCount;
				}
		}
	}

	private void BuildMesh()
	{
		mesh = new Mesh ();
		sliceData = new MeshSlice[slices];
		for (int idx = 0; idx < slices; ++idx) {
				sliceData [idx] = new MeshSlice ();
				sliceData [idx].vertices = new int[rings];
				sliceData [idx].distances = new float[rings];
		}
				
		// One centre vertex plus rings*slices. Indices allow one triangle per slice for the centre
		// fan and two per slice for each other ring: 3*60 + 6*4*60 = 1620.
		int vertexCount = 1 + (rings) * (slices);
		int vertexCounter = 0;

		vertices = new Vector3[vertexCount];
		uvs = new Vector2[vertexCount];
		triangles = new int[3 * slices + 6 * ((rings - 1) * slices)];

		int triangleCounter = 0;

		// The centre vertex sits deepest, at z -1.25.
		vertices [vertexCounter] = new Vector3 (0, 0f, -(5f/4f));

		uvs [vertexCounter] = new Vector2 (0.5f, 0.5f);

		++vertexCounter;
		for (int r = 0; r < rings; ++r) 
		{
				float vertexLength = ((float)(r+1)/(float)(rings));
				// Radius follows sin(pi/2 * (r+1)/rings), which packs the rings toward the rim at
				// 0.31, 0.59, 0.81, 0.95 and 1 of cellSize.
				float linearLength = Mathf.Sin (Mathf.PI / 2f * vertexLength);
								
				int startOffset = r * slices;
				int lastOffset = (r-1) * slices;
				float sine = (float)(r) / (float)(rings-1);
								
								
				// Depth runs from -1.25 at the first ring to about -1.1 at the fourth, and the
				// outer ring is forced to z 0.
				sine = -1 - .25f * Mathf.Cos (Mathf.PI / 2f * sine);
				if (r == rings - 1)
					sine = 0f;

				
				for (int idx = 0; idx < slices; ++idx) 
				{
						float angle = (float)idx / (float)slices;

						angle = 2f * Mathf.PI * angle;
						Vector2 vertex = new Vector2 (Mathf.Sin (angle), Mathf.Cos (angle));
						
						vertices [vertexCounter] = new Vector3 (cellSize * linearLength * vertex.x,
															cellSize * linearLength * vertex.y,
																sine);
						// UVs use the linear fraction rather than the sine radius, mapping the
						// disc into the unit square centred on 0.5.
						uvs [vertexCounter] = new Vector2 (0.5f * (vertexLength * vertex.x + 1f),
														   0.5f * (vertexLength * vertex.y + 1f));

						sliceData [idx].vertices [r] = vertexCounter;
						sliceData [idx].distances [r] = linearLength;
						sliceData [idx].sliceVector = vertex;
						++vertexCounter;
						// The first ring fans to the centre vertex. The modulo wraps the last
						// slice back to vertex 1, so idx 59 gives the triangle 0, 60, 1.
						if (r == 0) {
								triangles [triangleCounter] = 0;
								triangles [triangleCounter + 1] = idx + 1;
								triangles [triangleCounter + 2] = ((idx + 1) % (slices)) + 1;
								triangleCounter += 3;
						} else {
								// Each later ring is joined to ring r-1 with two triangles per
								// slice.
								triangles [triangleCounter] = idx + 1 + lastOffset;
								triangles [triangleCounter + 1] = idx + 1 + startOffset;
								triangles [triangleCounter + 2] = ((idx + 1) % (slices)) + 1 + startOffset;
								triangles [triangleCounter + 3] = ((idx + 1) % (slices)) + 1 + startOffset;
								triangles [triangleCounter + 4] = ((idx + 1) % (slices)) + 1 + lastOffset;
								triangles [triangleCounter + 5] = idx + 1 + lastOffset;
								triangleCounter += 6;
						}
				}
		}
		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.triangles = triangles;
		mesh.RecalculateNormals ();
		mesh.RecalculateBounds ();
	}
}

/// <summary>
/// A per-slice lookup read by LateUpdate, holding the slice's unit direction and, for each ring,
/// the vertex index and radius fraction.
/// </summary>
[System.Serializable]
public class MeshSlice 
{
		[HideInInspector]
		[SerializeField]
		public Vector2 sliceVector;

		[SerializeField]
		[HideInInspector]
		public int[] vertices;

		[SerializeField]
		[HideInInspector]
		public float[] distances;
}
