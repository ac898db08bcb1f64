/*
 * Turns a five-joint stabber toward a nearby player and kills on contact. When the player is alive
 * and within 1.5 times killRadius, a blend weight springs toward a target. That weight slerps the
 * root toward the player and straightens the child joints. If StabberBox also reports contact
 * inside killRadius and the weight has passed 0.4, the player dies. Otherwise the weight decays
 * and the chain eases back to its stored rest rotation. In the editor, the joints are found by
 * name.
 */
using UnityEngine;

public class StabberChain : MonoBehaviour
{
	const float killRadius = 2;
	
	[SerializeField] Transform[] jointChain;
	[SerializeField] Transform transform;
	[SerializeField] StabberBox stabberBox;
	
	Quaternion initialRotation;
	float weight;
	float targetWeight;
	float weightSpeed;
	
	// Use this for initialization
	void Start ()
	{
		transform = GetComponent<Transform>();
		// Rest rotation of the root, which the chain eases back to when the player moves away.
		initialRotation = jointChain[0].rotation;
	}
	
	// Update is called once per frame
	void LateUpdate ()
	{
		// Aims at a point half a unit above the player's position.
		float distanceToPlayer = ((Vector2)PlayerControl.Instance.Position+new Vector2(0,0.5f) - (Vector2)transform.position).magnitude;
		
		if (!GameManager.Instance.PlayerIsDead && distanceToPlayer < killRadius*1.5f)
		{
			bool dead = false;
			
			if (stabberBox.PlayerInRange && distanceToPlayer < killRadius)
			{
				targetWeight = 0.85f;
				// The kill waits until the weight passes 0.4, so the root has partly turned toward
				// the player first.
				if (weight > 0.4f)
				{
					PlayerLogic.Instance.KillPlayer("Stabber-");
					PlayerControl.Instance.Stabber = jointChain[2];
					dead = true;
				}
			}
			else
			{
				// Outside kill range the target grows with distance; at 2.5 units it is
				// 0.3*(2.5/3) = 0.25.
				targetWeight = 0.3f*Mathf.Clamp01(distanceToPlayer/(killRadius*1.5f));
			}
			
			weight = Smoothing.SpringSmooth(weight, targetWeight, ref weightSpeed, 0.1f, Time.deltaTime);
			
			// The extra 90 degrees about the right axis makes the joint's local up axis, rather
			// than its forward axis, point at the player.
			Quaternion targetRotation = Quaternion.LookRotation(PlayerControl.Instance.Position+new Vector3(0,0.5f,0)-transform.position)*Quaternion.AngleAxis(90.0f, Vector3.right);
			jointChain[0].rotation = Quaternion.Slerp(jointChain[0].rotation, targetRotation, weight);
			
			for (int i = 1; i < 5; i++)
				if (jointChain[i] != null)
					jointChain[i].localRotation = Quaternion.Slerp(jointChain[i].localRotation, Quaternion.identity, weight);
			
			// After a kill the striking pose becomes the rest rotation, so the decay branch keeps
			// the chain there.
			if (dead)
				initialRotation = targetRotation;
		}
		else if (weight > 0.01f)
		{ 
			targetWeight = 0;
			weight = Smoothing.SpringSmooth(weight, targetWeight, ref weightSpeed, 0.8f, Time.deltaTime);
			
			jointChain[0].rotation = Quaternion.Slerp(jointChain[0].rotation, initialRotation, weight);
			for (int i = 1; i < 5; i++)
				if (jointChain[i] != null)
					jointChain[i].localRotation = Quaternion.Slerp(jointChain[i].localRotation, Quaternion.identity, weight);
		}
	}
	
	void OnDrawGizmos()
	{
		transform = GetComponent<Transform>();
		stabberBox = transform.parent.GetComponent<StabberBox>();
		
		// Rebuilds the chain by name only when it is missing or does not have exactly five
		// entries.
		if (jointChain == null || jointChain.Length != 5)
		{
			transform = GetComponent<Transform>();
			jointChain = new Transform[5];
			FindTransforms(transform);
		}
		
		Gizmos.color = new Color(1,1,0,0.5f);
		Gizmos.DrawSphere(transform.position, killRadius);
	}
	
	void FindTransforms (Transform trans)
	{
		// Searches all descendants depth-first; a later name match overwrites an earlier one in
		// the same slot.
		foreach (Transform child in trans)
		{
			FindTransforms (child);
			
			if (child.name.Contains("stabber_01_Jnt"))
				jointChain[0] = child;
			if (child.name.Contains("stabber_02_Jnt"))
				jointChain[1] = child;
			if (child.name.Contains("stabber_03_Jnt"))
				jointChain[2] = child;
			if (child.name.Contains("stabber_04_Jnt"))
				jointChain[3] = child;
			if (child.name.Contains("stabber_05_Jnt"))
				jointChain[4] = child;
		}
	}
}
