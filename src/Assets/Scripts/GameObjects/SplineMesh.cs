using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Strip along a quadratic Bézier spline, with slices at near-equal arc length, each a row of
/// hullSize vertices.
/// </summary>
public class SplineMesh : MonoBehaviour, IGameplayBehaviour
{
		[SerializeField]
		[HideInInspector]
		public Vector2[] splinePoints;

		[SerializeField]
		private MeshFilter meshFilter;

		[HideInInspector]
		[SerializeField]
		private Mesh m;

		[SerializeField]
		private float divisionDistance = 0.2f;

		private int samples = 500;

		private int hullSize = 6;

		public Mesh Mesh {
				get {
						return m;
				}
		}

		[HideInInspector]
		[SerializeField]
		private List<SplineMeshSlice> splineSlices = new List<SplineMeshSlice> ();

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

		// Use this for initialization
		void Start ()
		{
		
		}

		/// <summary>
		/// This is a linear search in local space. It needs at least one slice, since index 0 is
		/// read first, and ties keep the earlier slice. Slice points have z 0, so the local z of
		/// the position adds equally to every distance and doesn't change the result.
		/// </summary>
		public SplineMeshSlice FindClosestSlice (Vector3 position)
		{
				Vector3 testPoint = transform.InverseTransformPoint (position);
				SplineMeshSlice closestSlice = splineSlices [0];
				float diff = (closestSlice.Point - testPoint).magnitude;
				for (int idx = 1; idx < splineSlices.Count; ++idx) {
						SplineMeshSlice s = splineSlices [idx];
						float sliceDiff = (s.Point - testPoint).magnitude;
						if (sliceDiff < diff) {
								closestSlice = splineSlices [idx];
								diff = sliceDiff;
						}
				}
				return closestSlice;
		}
	
		public void BuildMeshFromEditor ()
		{
				meshFilter = GetComponent<MeshFilter> ();
				m = new Mesh ();
				BuildMesh ();
				meshFilter.mesh = m;
		}

		private void BuildMesh ()
		{				
				splineSlices.Clear ();

				CurveType curveType = CurveType.Open;
		
				Vector2 start = QuadraticBezierSpline2D.EvaluateSplinePosition (0, splinePoints, CurveType.Open);
				Vector2 end = QuadraticBezierSpline2D.EvaluateSplinePosition (1, splinePoints, CurveType.Open);

				Vector2 tangent = QuadraticBezierSpline2D.EvaluateSplineTangent (0, splinePoints, curveType);
				// Crossing with +z turns the tangent clockwise: (1,0) gives (0,-1). Slices store
				// the opposite, and the hull is laid along -Normal, so it extends to this
				// clockwise side.
				Vector3 normal = Vector3.Cross (tangent.normalized, Vector3.forward).normalized;

				SplineMeshSlice firstSlice = new SplineMeshSlice ();
				firstSlice.T = 0;
				firstSlice.Point = start;
				firstSlice.Normal = -normal;
				firstSlice.Width = 0.25f;
				splineSlices.Add (firstSlice);

				float lengthOfSpline = QuadraticBezierSpline2D.GetSplineLength (splinePoints, curveType, samples);

				// The division count is a whole number, and stepLength is stretched to fit: length
				// 3.1 with spacing 0.2 gives 15 divisions of about 0.207. A spline shorter than
				// divisionDistance gives 0 divisions and an infinite stepLength, so only the two
				// end slices are made.
				int divisions = (int)(lengthOfSpline / divisionDistance);
				float stepLength = lengthOfSpline / divisions;

				int currentDiv = 0;
				float currentLength = 0;

				Vector2 previousPoint = QuadraticBezierSpline2D.EvaluateSplinePosition (0f, splinePoints, curveType);
				for (int step = 1; step < samples; ++step) {
						// At most divisions - 1 interior slices are made, because the slice at T =
						// 1 is added after the loop.
						if (currentDiv < divisions - 1) {
								float t = (float)step / (float)(samples - 1);
								Vector2 nextPoint = QuadraticBezierSpline2D.EvaluateSplinePosition (t, splinePoints, curveType);

								// Find distance between previous spline position evaluation and current spline position evaluation.
								float diff = (nextPoint - previousPoint).magnitude;
								currentLength += diff;

								// If the length of the spline up to this point is greather than the spacing we've established,
								// create new spline point.
								float overflowLength = currentLength - currentDiv * stepLength;
								// Overflow is measured from the nominal spacing currentDiv ×
								// stepLength, not from the adjusted point, so placement error
								// doesn't add up along the spline.
								if (overflowLength > stepLength) {
										// The overflow at this point is how far past the desired spacing we've gotten
										float spaceoffset = overflowLength - stepLength;
										// The fraction of the evaluation step covered between this step and the previous one
										// can be found by using the percent we've overflowed to readjust/re-evaluate the current
										// spline t value.
										float overflowPercent = spaceoffset / diff;
										// The previous sample was still within stepLength, so
										// overflowPercent is at most 1 and adjustedT stays inside
										// the last sample interval.
										float adjustedT = t - overflowPercent / (samples - 1);

										// Now re-evaluate the current positions, normals, and tangents, placing a spline point
										// here that can be used to construct sections.
										Vector2 currentPoint = QuadraticBezierSpline2D.EvaluateSplinePosition (adjustedT, splinePoints, curveType);
										tangent = QuadraticBezierSpline2D.EvaluateSplineTangent (adjustedT, splinePoints, curveType);
										normal = Vector3.Cross (tangent.normalized, Vector3.forward).normalized;

										// Add to our list of slices
										SplineMeshSlice s = new SplineMeshSlice ();
										s.T = adjustedT;
										s.Point = currentPoint;
										s.Normal = -normal;
										s.Width = 0.25f;
										splineSlices.Add (s);
					
										++currentDiv;
								}

								previousPoint = nextPoint;
						}
				}
		
				tangent = QuadraticBezierSpline2D.EvaluateSplineTangent (1, splinePoints, curveType);
				normal = Vector3.Cross (tangent.normalized, Vector3.forward).normalized;

				SplineMeshSlice lastSlice = new SplineMeshSlice ();
				lastSlice.T = 1;
				lastSlice.Point = end;
				lastSlice.Normal = -normal;
				lastSlice.Width = 0.25f;
				splineSlices.Add (lastSlice);
				
				// As an example, 16 slices give 96 vertices and 6 × 15 × 5 = 450 indices.
				Vector3[] vertices = new Vector3[splineSlices.Count * hullSize];
				int[] triIndices = new int[6 * (splineSlices.Count - 1) * (hullSize - 1)];
				Vector2[] uvs = new Vector2[vertices.Length];

				int triCounter = 0;

				for (int splineSliceIDX = 0; splineSliceIDX < splineSlices.Count; ++splineSliceIDX) {
						SplineMeshSlice slice = splineSlices [splineSliceIDX];															
						
						// Each pass writes points i and i + 1, so hullSize - 1 passes cover every
						// point.
						for (int hullPointIDX = 0; hullPointIDX < hullSize - 1; ++hullPointIDX) {
								vertices [splineSliceIDX * hullSize + hullPointIDX] = slice.Point + hullPointIDX * slice.Width * -slice.Normal;
								vertices [splineSliceIDX * hullSize + hullPointIDX + 1] = slice.Point + (hullPointIDX + 1) * slice.Width * -slice.Normal;

								float v1 = Mathf.Abs (2 * ((float)hullPointIDX) / (float)(hullSize - 1) - 1f);
								float v2 = Mathf.Abs (2 * ((float)(hullPointIDX + 1)) / (float)(hullSize - 1) - 1f);

								// The cross-section is a half-circle profile. Indices 0 to 5 give
								// v of 1, 0.6, 0.2, 0.2, 0.6, 1 and z of 0.25, -0.55, -0.73,
								// -0.73, -0.55, 0.25, across a width of 5 × 0.25 = 1.25.
								vertices [splineSliceIDX * hullSize + hullPointIDX].z = .25f - Mathf.Sqrt (1f - v1 * v1);
								vertices [splineSliceIDX * hullSize + hullPointIDX + 1].z = .25f - Mathf.Sqrt (1f - v2 * v2);
								// There are always at least two slices, so Count - 1 is never 0.
								uvs [splineSliceIDX * hullSize + hullPointIDX] = new Vector2 ((float)splineSliceIDX / (float)(splineSlices.Count - 1), (float)hullPointIDX / (float)(hullSize - 1));
								uvs [splineSliceIDX * hullSize + hullPointIDX + 1] = new Vector2 ((float)splineSliceIDX / (float)(splineSlices.Count - 1), (float)(hullPointIDX + 1) / (float)(hullSize - 1));

								if (splineSliceIDX > 0) {
										triIndices [triCounter] = (splineSliceIDX - 1) * hullSize + hullPointIDX;
										triIndices [triCounter + 1] = splineSliceIDX * hullSize + hullPointIDX;
										triIndices [triCounter + 2] = splineSliceIDX * hullSize + hullPointIDX + 1;
										triIndices [triCounter + 3] = splineSliceIDX * hullSize + hullPointIDX + 1;
										triIndices [triCounter + 4] = (splineSliceIDX - 1) * hullSize + hullPointIDX + 1;
										triIndices [triCounter + 5] = (splineSliceIDX - 1) * hullSize + hullPointIDX;
										triCounter += 6;
								}
						}										
				}
				
				// Clearing first stops the old triangles from indexing past a shorter vertex array
				// while the new one is assigned.
				m.Clear ();
				m.vertices = vertices;
				m.uv = uvs;
				m.triangles = triIndices;

				m.RecalculateNormals ();
				m.RecalculateBounds ();
		}
		void OnDrawGizmos ()
		{
				QuadraticBezierSpline2D.DrawGizmos (splinePoints, CurveType.Open, transform);
		}
}

// Provides a data structure to store and
// define each section of a mesh
[System.Serializable]
public class SplinePoint
{
		// This is the position along the backbone of the spline
		public Vector2 position;		
		// This will determine the width of the cross-section of the
		// spline mesh
		public float width;
}

// Provides a data structure to store relevant data
// calculated along the spline while building the mesh
[System.Serializable]
public class SplineMeshSlice
{
		// This contains not just the spline evaluation T-value, but also
		// some relevant data tied to that position: position, normal and width.
		public float T;
		public Vector3 Point;
		public Vector3 Normal;
		public float Width;
}
