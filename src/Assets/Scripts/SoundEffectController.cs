/*
 * Wraps one pooled AudioSource, and a disabled source marks the slot as free. Play2D enables and
 * starts the source. Update disables it and deactivates the object when playback ends, which frees
 * the slot again. The position overload pans and attenuates relative to the camera every frame,
 * while the pan overload sets fixed values.
 */
using UnityEngine;

public class SoundEffectController : MonoBehaviour
{
	[SerializeField] AudioSource audioSource;
	
	public bool IsPlaying
	{
		get { return audioSource.isPlaying; }
	}
	
	public bool ReadyToPlay
	{
		get { return !audioSource.enabled; }
	}
	
	public AudioClip Clip
	{
		set { audioSource.clip = value; }
		get { return audioSource.clip; }
	}
	
	bool trackPosition = false;
	Vector2 position = Vector2.zero;
	float baseVolume = 1.0f;
	
	public void Play2D(float volume, float pitch, Vector2 position)
	{
		trackPosition = true;
		this.position = position;
		
		baseVolume = Mathf.Clamp01(volume);
		
		// Sounds 20 or more units from the camera are never started, so the slot stays free.
		if (DistanceToCamera < 20.0f)
		{
			audioSource.pitch = pitch;
			
			UpdateTrackVolume ();
			UpdateTrackPosition ();
			
			audioSource.enabled = true;
			gameObject.SetActive(true);
			audioSource.Play ();
		}
	}
	
	public void Play2D(float volume, float pitch, float pan)
	{
		trackPosition = false;
		audioSource.pitch = pitch;
		
		audioSource.volume = volume;
		audioSource.pan = pan;
		audioSource.enabled = true;
		
		gameObject.SetActive(true);
		audioSource.Play ();
	}
	
	void Update()
	{
		if (!audioSource.isPlaying)
		{
			audioSource.enabled = false;
			gameObject.SetActive(false);
			return;
		}
		
		if (trackPosition)
		{
			UpdateTrackPosition ();
			UpdateTrackVolume();
		}
	}
	
	float DistanceToCamera
	{
		get
		{
			Vector2 camera = PlatformerCamera.Instance.Position;
			return (position - camera).magnitude;
		}
	}

	void UpdateTrackPosition ()
	{
		Vector2 camera = PlatformerCamera.Instance.Position;
		Vector2 delta = position-camera;
		
		// A horizontal offset of 5 units reaches the pan cap of ±0.5.
		audioSource.pan = Mathf.Clamp (delta.x*0.1f, -0.5f, 0.5f);
	}
	
	void UpdateTrackVolume ()
	{
		// Falls linearly to zero at 30 units; at 15 units the volume is half of baseVolume.
		audioSource.volume = baseVolume * Mathf.Clamp01 (1.0f-DistanceToCamera/30.0f);
	}
}
