using UnityEngine;

// One particle of a CustomParticleSystem
public class ParticleUnit
{
	public Vector2 position;
	public Vector2 velocity;
	public Vector2 force;
	public float size;
	public float lifetime;
	public float fullLifetime;
	public Color color;
	
	public void Spawn(Vector2 position, float size, float lifetime, Color color, Vector2 velocity, Vector2 force)
	{
		this.position = position;
		this.size = size;
		this.lifetime = lifetime;
		this.fullLifetime = lifetime;
		this.color = color;
		this.velocity = velocity;
		this.force = force;
	}
}
