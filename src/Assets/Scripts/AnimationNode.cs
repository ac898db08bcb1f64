using UnityEngine;

// A clip the AnimationController plays; its state is named after the clip.
[System.Serializable]
public class AnimationNode
{
	public AnimationClip clip;
}
