/*
 * Simulates a fixed pool of 2D particles on the CPU and draws them all as one mesh of quads. Start
 * sizes the pool from the emission rate times the longest lifetime and builds the mesh once. Each
 * Update then runs two steps in order: it spawns particles into the pool in ring order at
 * emissionRate per second, and it steps every slot through drag, the flow zone's field and the
 * particle's own force before rewriting vertex positions and colours. Dead particles are not
 * removed: they collapse to a zero-size quad at the origin, so the vertex and index counts never
 * change.
 */
using System;
using UnityEngine;

public class CustomParticleSystem : MonoBehaviour
{
	private UnityEngine.Mesh mesh;
	private MeshRenderer meshRenderer;
	private Vector3[] verts;
	private Vector2[] uvs;
	private Vector3[] normals;
	private Color[] colors;
	private ParticleUnit[] particleData;

    private float globalTime;

	private int numParticles;
	private int currentEmissionIdx;
	private float previousEmissionTime;

	[SerializeField]
    FlowZone flowzone;

	// Particle attributes
    [SerializeField]
    float particleSizeMin;
    [SerializeField]
    float particleSizeMax;
    [SerializeField]
    float particleLifetimeMin;
    [SerializeField]
    float particleLifetimeMax;
    [SerializeField]
    Color particleColorMin;
    [SerializeField]
    Color particleColorMax;
    [SerializeField]
    float fadein;
	[SerializeField]
    float fadeout;

	// Emission Properties
    [SerializeField]
    float emissionRate;
    [SerializeField]
    bool showEmissionPoint = false;
    [SerializeField]
    float emissionRadius;
	[SerializeField]
    Vector2 emissionPoint;
    [SerializeField]
    float particleDrag;
    // Random motion properties
    [SerializeField]
    Vector2 initialVelocityMin;
    [SerializeField]
    Vector2 initialVelocityMax;
	[SerializeField]
    Vector2 randomForceMin;
	[SerializeField]
    Vector2 randomForceMax;


	void Start()
	{
        // The pool holds enough slots for every particle that can be alive at once. For example,
        // emissionRate 20 and particleLifetimeMax 3 give 61 slots, and the +1 keeps at least one
        // slot when the product truncates to 0. Emission overwrites slots in ring order, so a
        // smaller pool would recycle particles that are still alive.
        numParticles = (int)(emissionRate * particleLifetimeMax) + 1;
        globalTime = Time.time;
		currentEmissionIdx = 0;
		// Emission timing starts now, so the first particles appear after one emission interval
		// has passed.
		previousEmissionTime = Time.time;
		CreateMesh();
	}

	void Update()
	{
		EmitParticles();
		UpdateMesh();
	}

    void OnDrawGizmos()
    {
        if(showEmissionPoint)
        {
            Gizmos.DrawWireSphere(transform.TransformPoint(emissionPoint), emissionRadius);
        }

    }

	/// <summary>
	/// Builds the static parts of the mesh once: four vertices and two triangles per slot, fixed
	/// UVs, and normals facing -Z. Only positions and colours change later, in UpdateMesh.
	/// </summary>
	void CreateMesh()
	{
		mesh = new Mesh();
		GetComponent<MeshFilter>().mesh = mesh;

		verts = new Vector3[numParticles * 4];
		uvs = new Vector2[numParticles * 4];
		int[] tris = new int[numParticles * 2 * 3]; // reserver 2 triangles per particle, 3 verts per triangle
		normals = new Vector3[numParticles * 4];
		colors = new Color[numParticles * 4];
		particleData = new ParticleUnit[numParticles];

		// Every slot must exist before the loop below, because SetVerts and SetColor read
		// particleData.
		for(int i = 0; i < numParticles; i++)
		{
			particleData[i] = new ParticleUnit();
		}

		for(int i = 0; i < numParticles; i++)
		{
			SetVerts(i);

			// Assign Triangles:
			int triangleIdx = i * 6;
			int vertIdx = i * 4;
			// Per quad, vertex 0 is bottom-left, 1 bottom-right, 2 top-left and 3 top-right (see
			// SetVerts). The triangles 0-2-1 and 2-3-1 share the 1-2 diagonal and run clockwise as
			// seen from -Z, matching the -Z normals.
			tris[triangleIdx + 0] = vertIdx + 0;
			tris[triangleIdx + 1] = vertIdx + 2;
			tris[triangleIdx + 2] = vertIdx + 1;
			tris[triangleIdx + 3] = vertIdx + 2;
			tris[triangleIdx + 4] = vertIdx + 3;
			tris[triangleIdx + 5] = vertIdx + 1;
			
			// Build UV's
			uvs[vertIdx + 0].x = 0.0f;
			uvs[vertIdx + 0].y = 0.0f;

			uvs[vertIdx + 1].x = 1.0f;
			uvs[vertIdx + 1].y = 0.0f;

			uvs[vertIdx + 2].x = 0.0f;
			uvs[vertIdx + 2].y = 1.0f;

			uvs[vertIdx + 3].x = 1.0f;
			uvs[vertIdx + 3].y = 1.0f;

			// Assign Normals:
			normals[vertIdx + 0] = -Vector3.forward;
			normals[vertIdx + 1] = -Vector3.forward;
			normals[vertIdx + 2] = -Vector3.forward;
			normals[vertIdx + 3] = -Vector3.forward;
				
			SetColor(i);
		}

		mesh.vertices = verts;
		mesh.triangles = tris;
		mesh.normals = normals;
		mesh.uv = uvs;
        mesh.colors = colors;
		// Bounds must be recomputed because live quads move; UpdateMesh repeats this every frame.
		mesh.RecalculateBounds();
	}

	/// <summary>
	/// For a live particle, writes a square of half-width size around its position; e.g. position
	/// (1,2) and size 0.5 give corners from x 0.5 to 1.5 and y 1.5 to 2.5. For a dead one, all four
	/// corners go to the origin, giving a zero-area quad that draws nothing. Only x and y are
	/// written, so z stays 0 from array creation.
	/// </summary>
	void SetVerts(int i)
	{
	    if (particleData[i].lifetime > 0.0f)
        {
            float size = particleData[i].size;
            
            // create quad (as stripped rect) centered at particle position
            float x1 = particleData[i].position.x - size;
            float y1 = particleData[i].position.y - size;
            float x2 = particleData[i].position.x + size;
            float y2 = particleData[i].position.y + size;

            int vertIdx = i * 4;
	        verts[vertIdx + 0].x = x1;
	        verts[vertIdx + 0].y = y1;

	        verts[vertIdx + 1].x = x2;
	        verts[vertIdx + 1].y = y1;

	        verts[vertIdx + 2].x = x1;
	        verts[vertIdx + 2].y = y2;

            verts[vertIdx + 3].x = x2;
            verts[vertIdx + 3].y = y2;
	    }
        else
        {
            int vertIdx = i * 4;
            verts[vertIdx + 0].x = 0.0f;
            verts[vertIdx + 0].y = 0.0f;

            verts[vertIdx + 1].x = 0.0f;
            verts[vertIdx + 1].y = 0.0f;

            verts[vertIdx + 2].x = 0.0f;
            verts[vertIdx + 2].y = 0.0f;

            verts[vertIdx + 3].x = 0.0f;
            verts[vertIdx + 3].y = 0.0f;
	    }
	}

	/// <summary>
	/// Gives all four vertices of a live particle one colour, scaling alpha inside fade windows
	/// that are fractions of its full lifetime. With fullLifetime 2 and fadein 0.25, alpha ramps
	/// from 0 at lifetime 2 up to the full random alpha at 1.5. With fadeout 0.25, it falls back to
	/// 0 over the last 0.5. Dead particles keep their last colours, which never show because their
	/// quad has no area.
	/// </summary>
	void SetColor(int index)
	{
		ParticleUnit unit = particleData[index];

	    if (unit.lifetime > 0.0f)
	    {
	        Color c = unit.color;
            c.a = unit.color.a;

			// Fade the alpha in at the start and out at the end of the particle's lifetime
			
			if(unit.lifetime > (1.0f - fadein) * unit.fullLifetime)
				c.a = unit.color.a * ((unit.fullLifetime - unit.lifetime) / (unit.fullLifetime * fadein));
				
			// This test runs after the fade-in one, so when the two windows overlap the fade-out
			// alpha replaces the fade-in alpha.
			if(unit.lifetime < (fadeout) * unit.fullLifetime)
				c.a = unit.color.a * (unit.lifetime / (fadeout * unit.fullLifetime));

			int vertIdx = index * 4;

			colors[vertIdx + 0] = c;
        
			colors[vertIdx + 1] = c;

			colors[vertIdx + 2] = c;

			colors[vertIdx + 3] = c;
	    }
	}

	/// <summary>
	/// Spawns one particle per whole emission interval passed since previousEmissionTime and
	/// carries the leftover fraction forward. Example: emissionRate 10 gives dt 0.1. If 0.25 s
	/// passed, two particles spawn and previousEmissionTime is set 0.05 s before now, so that
	/// remainder counts toward the next frame.
	/// </summary>
	void EmitParticles()
	{
		var dt = 1.0f / emissionRate;
		var dtime = Time.time - previousEmissionTime;
			
		if(dtime > dt) // emit 1 or more particles
		{
			int particlesEmitted = (int)(dtime / dt);

			for(int i = 0; i < particlesEmitted; i++)
			{

				// calc random position within emissionRadius
				float theta = 2.0f * Mathf.PI * UnityEngine.Random.value;
	            float rand = UnityEngine.Random.value * emissionRadius;
	            
				// calc spawn position based on Emitter position
				Vector2 emissionPosition = emissionPoint + rand * new Vector2(Mathf.Sin(theta), Mathf.Cos(theta));

				// calc random size
				float randSize = UnityEngine.Random.Range(particleSizeMin, particleSizeMax);

				// calc random lifetime
				float randLifetime = UnityEngine.Random.Range(particleLifetimeMin, particleLifetimeMax);
									
				// calc random initialVelocity
				Vector2 randomVelocity = new Vector2(UnityEngine.Random.Range(initialVelocityMin.x, initialVelocityMax.x),
					UnityEngine.Random.Range(initialVelocityMin.y, initialVelocityMax.y));
					
				// calc random force
				Vector2 randomForce = new Vector2(UnityEngine.Random.Range(randomForceMin.x, randomForceMax.x),
					UnityEngine.Random.Range(randomForceMin.y, randomForceMax.y));
					

				// calc random color
				float randomR = UnityEngine.Random.Range(particleColorMin.r, particleColorMax.r);
				float randomG = UnityEngine.Random.Range(particleColorMin.g, particleColorMax.g);
				float randomB = UnityEngine.Random.Range(particleColorMin.b, particleColorMax.b);
				float randomA = UnityEngine.Random.Range(particleColorMin.a, particleColorMax.a);

				// Each channel is drawn on its own, so the colour can be any mix of channel values
				// between particleColorMin and particleColorMax, not only a blend along the line
				// between them.
				Color randomColor = new Color(randomR, randomG, randomB, randomA);
					

				// Writes into the ring slot at currentEmissionIdx, replacing whatever particle was
				// there, live or dead.
				particleData[currentEmissionIdx].Spawn(emissionPosition,
													   randSize,
									                   randLifetime,
	                                                   randomColor,
	                                                   randomVelocity,
	                                                   randomForce);

				currentEmissionIdx += 1;
				// Wraps to slot 0 after the last slot, so the oldest slot is always the next one
				// reused.
				currentEmissionIdx %= particleData.Length;
			}

			previousEmissionTime = Time.time - (dtime - particlesEmitted * dt);
		}
	}

	/// <summary>
	/// Advances every slot, live or dead, by this frame's deltaTime, then refreshes its quad and
	/// colour and uploads positions and colours. Triangles, UVs and normals stay as CreateMesh set
	/// them.
	/// </summary>
	void UpdateMesh()
	{
		for(int i = 0; i < numParticles; i++)
		{
			globalTime = Time.deltaTime;
				
			MoveParticleInFlow(i, globalTime);
						
			SetVerts(i);

			SetColor(i);
		}

		mesh.vertices = verts;
		mesh.RecalculateBounds();
		mesh.colors = colors;
	}

	/// <summary>
	/// Semi-implicit Euler step: velocity first gains drag, the flow field and the particle's own
	/// force, all times the step, and the position then moves by the new velocity. Drag is
	/// quadratic per axis and opposes each component's sign; particleDrag 0.5 and velocity (2,-1)
	/// give (-2, 0.5). Lifetime counts down by the same step, and at zero or below SetVerts and
	/// SetColor treat the particle as dead.
	/// </summary>
	void MoveParticleInFlow(int index, float time)
	{
		Vector2 position = particleData[index].position;

	    Vector2 velocity = -particleDrag * new Vector2(Mathf.Sign(particleData[index].velocity.x) * particleData[index].velocity.x * particleData[index].velocity.x,
	                                 Mathf.Sign(particleData[index].velocity.y) * particleData[index].velocity.y * particleData[index].velocity.y);

		// The particle position is in this object's local space and goes straight to GetFlow,
		// which treats its input as a position local to the flow zone.
		Vector2 flowZoneContribution = flowzone.GetFlow(position);
		
		particleData[index].velocity += time * (velocity + flowZoneContribution + particleData[index].force); 
											 
		position += time * particleData[index].velocity;

		particleData[index].position = position;

        particleData[index].lifetime -= time;
	}

}
