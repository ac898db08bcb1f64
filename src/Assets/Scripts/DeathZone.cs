/*
 * Kills the player on trigger contact, first flagging acid or electrocution on PlayerControl as
 * configured, and reports the cause as "Environment-" plus deathIDX, which is -1 until set.
 */
using UnityEngine;

public class DeathZone : MonoBehaviour
{
	public int deathIDX = -1;
	
	[SerializeField] bool acid;
	[SerializeField] bool electric;
	
	void OnTriggerEnter(Collider col)
	{
		PlayerControl control = col.gameObject.GetComponent<PlayerControl>();
		PlayerLogic logic = col.gameObject.GetComponent<PlayerLogic>();
		if (control == null || logic == null || col.gameObject.layer != Constants.Layer_Player)
			return;
		
		if (acid)
			control.Acid = true;
		if (electric)
			control.Electrocuted = true;
		logic.KillPlayer("Environment-" + deathIDX);
	}
}
