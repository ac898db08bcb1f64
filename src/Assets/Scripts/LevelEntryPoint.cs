/*
 * Exposes this object's world-space position for other code to read.
 */
using UnityEngine;

public class LevelEntryPoint : MonoBehaviour {
	
	public Vector3 Position{get{return transform.position;}}

}
