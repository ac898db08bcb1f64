/*
 * Scrolls the material's two noise textures over time, one along X and one along Y, each offset
 * taken modulo four.
 */
using UnityEngine;

public class CloudScroller : MonoBehaviour {

	public float scrollSpeedX = 1.0f;
	public float scrollSpeedY = 1.0f;

	void Update () {

		float offsetX = Time.time * scrollSpeedX % 4.0f;
		float offsetY = Time.time * scrollSpeedY % 4.0f;
		renderer.material.SetTextureOffset ("_NoiseTex", new Vector2(offsetX,0));
		renderer.material.SetTextureOffset ("_NoiseTex2", new Vector2(0, offsetY));
	
	}

}
