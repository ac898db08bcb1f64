/*
 * Central sound singleton. One-shot effects take the first free SoundEffectController in the pool
 * and pass it a clip, volume, pitch, and either a pan or a world position. Two looping channels
 * live here. The flow sound follows a target volume that decays unless SetFlowStrength keeps
 * raising it. The mosquito loop takes its settings from the nearest mosquito that reports during a
 * frame. Update measures time with realtimeSinceStartup, so these fades ignore timeScale.
 */
using UnityEngine;

public class SoundEffects : MonoBehaviour
{
	private static SoundEffects instance;
	
	[SerializeField] AudioSource flowSource;
	[SerializeField] AudioSource mosquitoSource;
	/// <summary>
	/// Nearest distance reported this frame. Update sets it to 100 while the loop is audible, and a
	/// report must come within 15 units and beat it.
	/// </summary>
	float mosquitoDistance;
	[SerializeField] AudioSource mosquitoSource2;
	float mosquitoDistance2;
	
	[SerializeField] SoundEffectController[] soundEffectPool;
	
	[SerializeField] AudioClip cellBounce;
	[SerializeField] AudioClip primaryJump;
	[SerializeField] AudioClip secondaryJump;

	[SerializeField] AudioClip cellCompress;
	[SerializeField] AudioClip cellRelease;
	
	[SerializeField] AudioClip[] footsteps;
	[SerializeField] AudioClip death;
	[SerializeField] AudioClip[] teddys;
	[SerializeField] AudioClip mosquitoLoop;
	
	float currentFlowVolume = 0;
	float targetFlowVolume = 0;
	float flowVolumeVelocity;
	
	float lastTime = 0;
	
	public static SoundEffects Instance
	{
		get { return instance; }
	}
	
	void Awake()
	{
		instance = this;
		
		mosquitoSource.clip = mosquitoLoop;
		mosquitoSource.loop = true;
	}
	
	public void SetMosquito(MosquitoControl mc, Vector2 position)
	{
		// Distance is measured from the player, but volume, pan and pitch are measured from the
		// camera.
		float distance = ((Vector2)PlayerControl.Instance.Position - position).magnitude;
		if (distance < 15 && distance < mosquitoDistance)
		{
			mosquitoDistance = distance;
			
			Vector2 camera = PlatformerCamera.Instance.Position;
			Vector2 delta = position - camera;
			
			// Volume is squared, so 7.5 units from the camera gives 0.25. Pitch runs from 0.75 at
			// 15 units to 1 at the camera.
			float vol = Mathf.Clamp01 (1-delta.magnitude/15.0f);
			
			mosquitoSource.volume = vol*vol;
			mosquitoSource.pan = Mathf.Clamp(delta.x*0.1f,-0.5f,0.5f);
			mosquitoSource.pitch = 0.75f+0.25f*Mathf.Clamp01(1-delta.magnitude/15.0f);
			
			if (!mosquitoSource.enabled)
			{
				mosquitoSource.enabled = true;
				mosquitoSource.gameObject.SetActive(true);
				mosquitoSource.Play ();
			}
		}
	}
	
	public void PlayDeath ()
	{
		PlaySound(death, 1.0f, 0.8f + 0.2f*Random.value, 0);
	}
	
	public enum Foot { Left, Right }
	public void PlayFootstep (Foot footType)
	{
		int id = Random.Range(0, footsteps.Length);
		// Left steps sit 0.2 lower, at about 0.4 against about 0.6 for right steps.
		float pitch = 0.6f + 0.025f*Random.value;
		if (footType == Foot.Left)
			pitch -= 0.2f;
		
		PlaySound(footsteps[id], 0.15f, pitch, 0);
	}
	
	public void PlayTeddy (int id)
	{
		PlaySound(teddys[id], 1.0f, 1.0f, 0);
	}
	
	public void PlayJump (Vector2 position)
	{
		float pitch = 0.75f + Random.value*0.3f;
		PlaySound(primaryJump, 1.0f, pitch, position);
	}
	
	public void PlayJumpTwo (Vector2 position)
	{
		float pitch = 0.75f + Random.value*0.3f;
		PlaySound(secondaryJump, 1.0f, pitch, position);
	}
	
	public void PlayJumpThree (Vector2 position)
	{
		float pitch = 1.5f + Random.value*0.25f;
		PlaySound(primaryJump, 0.4f, pitch, position);
	}
	
	public void PlayCellBounce (Vector3 position, float radius)
	{
		// Bigger cells sound lower: radius 1 gives pitch 0.5, and any radius of 1.5 or more
		// bottoms out at 0.25.
		float pitch = Mathf.Clamp(1 - 0.5f*radius, 0.25f, 1.25f); 
		PlaySound (cellBounce, 1.0f, pitch, position);
	}
	
	public void PlayCellCompress (Vector3 position, float radius, float volume)
	{
		float pitch = Mathf.Clamp(1 - 0.5f*radius, 0.25f, 1.25f); 
		PlaySound (cellCompress, volume, pitch, position);
	}
	
	public void PlayCellRelease(Vector3 position, float radius, float volume)
	{
		float pitch = Mathf.Clamp(1 - 0.5f*radius, 0.25f, 1.25f); 
		PlaySound (cellRelease, volume, pitch, position);
	}
	
	public void SetFlowStrength(float power)
	{
		// Any power of 0.5 or more gives full volume.
		targetFlowVolume = Mathf.Clamp01(2*power);
	}
	
	/// <summary>
	/// Starts or stops the source only on a change of state, so the loop does not restart every
	/// frame.
	/// </summary>
	void ApplyFlowStrength(float val)
	{
		if (val <= 0)
		{
			if (flowSource.isPlaying)
			{
				flowSource.Stop();
				flowSource.gameObject.SetActive(false);
				flowSource.enabled = false;
			}
		}
		else
		{
			flowSource.volume = Mathf.Clamp01(val);
			if (!flowSource.isPlaying)
			{
				flowSource.gameObject.SetActive(true);
				flowSource.enabled = true;
				flowSource.Play();
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// lastTime starts at 0, so the first frame's delta is the whole time since startup.
		float deltaTime = Time.realtimeSinceStartup - lastTime;
		
		if (currentFlowVolume != targetFlowVolume)
		{
			currentFlowVolume = Smoothing.SpringSmooth(currentFlowVolume, targetFlowVolume, ref flowVolumeVelocity, 0.25f, deltaTime);
			ApplyFlowStrength (currentFlowVolume);
		}
		// The target drops one unit per second, so the flow fades out within a second unless
		// SetFlowStrength is called again.
		targetFlowVolume = Mathf.Clamp01(targetFlowVolume-deltaTime);
		
		if (flowSource.enabled)
			flowSource.pan = Mathf.PingPong(0.1f*Time.realtimeSinceStartup, 0.5f)-0.25f;
		
		if (mosquitoSource.volume > 0)
		{
			// The mosquito loop fades one unit per second unless SetMosquito raises it again; at
			// zero the source is disabled.
			mosquitoSource.volume -= deltaTime;
			mosquitoDistance = 100;
		}
		else
		{
			mosquitoSource.enabled = false;
			mosquitoSource.gameObject.SetActive (false);
		}
		
		lastTime = Time.realtimeSinceStartup;
	}
	
	void PlaySound (AudioClip c)
	{
		PlaySound (c, 1.0f, 1.0f, 0);
	}
	
	void PlaySound (AudioClip c, float volume, float pitch, float pan)
	{
		// Uses the first free controller; if every controller is busy, the clip is dropped.
		for (int i =0; i < soundEffectPool.Length; i++)
		{
			SoundEffectController sec = soundEffectPool[i];
			if (sec.ReadyToPlay)
			{
				sec.Clip = c;
				sec.Play2D(volume, pitch, pan);
				break;
			}
		}
	}
	
	void PlaySound(AudioClip c, float volume, float pitch, Vector2 position)
	{
		for (int i = 0; i < soundEffectPool.Length; i++)
		{
			SoundEffectController sec = soundEffectPool[i];
			if (sec.ReadyToPlay)
			{
				sec.Clip = c;
				sec.Play2D(volume, pitch, position);
				break;
			}
		}
	}
}
