/*
 * Wraps the object's legacy Animation component so callers address clips by AnimationNode instead
 * of by state name. Every public method first goes through State, which registers the node's clip
 * if it is missing, so no separate setup call is needed before playing, blending or querying.
 * Weights are either set outright (play, stop, sync) or moved toward a target by a bounded step
 * each frame (blend).
 */
using UnityEngine;

// Drives the legacy Animation on this object by AnimationNodes, with weights blended over time.
public class AnimationController : MonoBehaviour
{
	Animation anim;
	
	/// <summary>
	/// Fetches the component on first access and caches it.
	/// </summary>
	Animation Anim
	{
		get
		{
			if (anim == null)
				anim = GetComponent<Animation>();
			return anim;
		}
	}
	
	// The node's state, added on first use
	AnimationState State(AnimationNode node)
	{
		// Nodes whose clips share a name resolve to the same state, and the clip added first is
		// the one that plays.
		string name = node.clip.name;
		AnimationState state = Anim[name];
		if (state == null)
		{
			Anim.AddClip(node.clip, name);
			state = Anim[name];
		}
		return state;
	}
	
	public void AddAnimation(AnimationNode node)
	{
		State(node);
	}
	
	public void PlayAnimation(AnimationNode node)
	{
		AnimationState state = State(node);
		Anim.Play(state.name);
		state.weight = 1f;
	}
	
	public void BlendAnimation(AnimationNode node, float targetWeight, float speed)
	{
		AnimationState state = State(node);
		float step = speed * Time.deltaTime;
		// The step is capped so the weight never overshoots, e.g. speed 2 at deltaTime 0.02 gives
		// step 0.04, so 0.5 heading for 1 becomes 0.54, and 0.98 snaps to 1.
		if (Mathf.Abs(targetWeight - state.weight) <= step)
			state.weight = targetWeight;
		else
			state.weight += Mathf.Sign(targetWeight - state.weight) * step;
		
		// Once the weight reaches zero the state is stopped, and only if it is still enabled.
		if (state.weight > 0f)
			state.enabled = true;
		else if (state.enabled)
			Anim.Stop(state.name);
	}
	
	public void StopAnimation(AnimationNode node)
	{
		AnimationState state = State(node);
		Anim.Stop(state.name);
		state.weight = 0f;
	}
	
	public void SetPlaybackSpeed(AnimationNode node, float speed)
	{
		State(node).speed = speed;
	}
	
	public float GetNormalizedTime(AnimationNode node)
	{
		return State(node).normalizedTime;
	}
	
	public void SetNormalizedTime(AnimationNode node, float t)
	{
		State(node).normalizedTime = t;
	}
	
	public bool IsPlaying(AnimationNode node)
	{
		return Anim.IsPlaying(State(node).name);
	}
	
	// Plays a and b in step (b follows a's normalized time); blend is b's share of the pair's weight.
	public void SyncAnimations(AnimationNode a, AnimationNode b, float blend, float speed, float weight)
	{
		AnimationState stateA = State(a);
		AnimationState stateB = State(b);
		stateA.speed = speed;
		stateB.speed = speed;
		stateA.weight = (1f - blend) * weight;
		stateB.weight = blend * weight;
		stateA.enabled = weight > 0f;
		stateB.enabled = weight > 0f;
		// Copying the time on every call keeps b aligned with a; with blend 0.25 and weight 1, a
		// gets 0.75 and b gets 0.25.
		stateB.normalizedTime = stateA.normalizedTime;
	}
}
