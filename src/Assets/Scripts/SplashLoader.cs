/*
 * Loads scene index 1 asynchronously and keeps the GUI camera alive across the load. Each frame it
 * stretches a bar to the load progress and pulses its transparency between 0.6 and 1.
 */
using UnityEngine;
using System.Collections;

public class SplashLoader : MonoBehaviour
{
	public GameObject guiCamera;
	public UITextureNode t;
	
	// Use this for initialization
	void Start ()
	{
		StartCoroutine(LoadLevel());
	}
	
	IEnumerator LoadLevel()
	{
		DontDestroyOnLoad(guiCamera);
		AsyncOperation async = Application.LoadLevelAsync(1);
       	while (async.isDone == false)
		{
			t.RelativeSize = new Vector2(async.progress, 1);
			t.Transparency = 0.8f + 0.2f*Mathf.Sin (5*Time.realtimeSinceStartup);
			
     		yield return 0; 
		}

		yield return async;
	}
}
