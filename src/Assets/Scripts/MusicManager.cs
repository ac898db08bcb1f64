/*
 * Cross-fades looping background tracks between two audio sources. PlayTrack loads the requested
 * clip into the source that is not currently targeted and swaps the two active flags. Update then
 * moves each source's volume toward its flag, caps the rising one at vol, and stops the falling
 * one at zero. Instance is assigned in Awake, so it is null before then. All of this is skipped in
 * trailer mode.
 */
using UnityEngine;

/// <summary>
/// Simple class for fading music tracks
/// Support only 2 music tracks at a time
/// </summary>
public class MusicManager : MonoBehaviour
{
	/// <summary>
	/// Peak volume. The fade target is 1, but a rising volume is clamped to this value.
	/// </summary>
	const float vol = 0.35f;
	
	private static MusicManager instance;
	
	[SerializeField]
	private AudioSource music1, music2;
	
	[SerializeField]
	private AudioClip[] musicTracks;
	
	/// <summary>
	/// Fade targets of 1 or 0; exactly one of the two is 1 at any time.
	/// </summary>
	private int active1 = 1;
	private int active2 = 0;
	
	private int currentTrack = 0;

	public static MusicManager Instance
	{
		get { return instance; }
	}
	
	#region Monobehaviour Callbacks
	
	void Awake()
	{
		instance = this;
	}
	
	// Use this for initialization
	void Start ()
	{
		if (!GameManager.Instance.TrailerMode)
		{
			music1.clip = musicTracks[0];
			music1.volume = vol;
			music1.loop = true;
			music1.Play();
			
			music2.loop = true;
			music2.volume = vol;
		}
	}
	
	public void PlayTrack(int idx)
	{
		if (!GameManager.Instance.TrailerMode)
		{
			// A request for the current track is ignored; Start plays track 0 and currentTrack
			// begins at 0, so PlayTrack(0) at startup does nothing.
			if (currentTrack == idx)
				return;
			
			if (active1 == 1)
			{
				active1 = 0;
				active2 = 1;
				currentTrack = idx;
				music2.clip = musicTracks[idx];
				music2.Play();
			}
			else if (active2 == 1)
			{
				active1 = 1;
				active2 = 0;
				currentTrack = idx;
				music1.clip = musicTracks[idx];
				music1.Play();
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (!GameManager.Instance.TrailerMode)
		{
			if (music1.volume != active1)
			{
				// Moves one unit per second toward the flag, so a fade in or out between 0 and
				// 0.35 takes about 0.35 seconds.
				music1.volume += Time.deltaTime*Mathf.Sign(active1 - music1.volume);
				if (active1 == 1 && music1.volume >= vol)
					music1.volume = vol;
				if (active1 == 0 && music1.volume <= 0)
				{
					music1.volume = 0;
					music1.Stop();
				}
			}
			if (music2.volume != active2)
			{
				music2.volume += Time.deltaTime*Mathf.Sign(active2 - music2.volume);
				if (active2 == 1 && music2.volume >= vol)
					music2.volume = vol;
				if (active2 == 0 && music2.volume <= 0)
				{
					music2.volume = 0;
					music2.Stop();
				}
			}
		}
	}
	
	#endregion
}
