using UnityEngine;
using System.Collections;

public class UILevelElement : MonoBehaviour {

	/// <summary>
	/// The button that starts the level.
	/// </summary>
	public UITapGestureRecognizer button;

	/// <summary>
	/// The lock, shown while the level is locked.
	/// </summary>
	[SerializeField] private UITransformNode lockIcon;

	/// <summary>
	/// The bears needed to unlock the level.
	/// </summary>
	[SerializeField] private UITextNode lockCount;

	/// <summary>
	/// The bears saved.
	/// </summary>
	[SerializeField] private UITextureNode bear1, bear2, bear3;

	private bool wiggling = false;
	private Vector2 lockPosition;

	public void SetLock( bool unlocked, int bearLockCount ) {
		lockIcon.Transparency = unlocked ? 0 : 1;
		lockCount.Transparency = unlocked ? 0 : 1;
		lockCount.Text = bearLockCount.ToString();
	}

	public void SetBearCount( int n ) {
		bear1.Texture = n >= 1 ? GameManager.Instance.BearOn : GameManager.Instance.BearOff;
		bear2.Texture = n >= 2 ? GameManager.Instance.BearOn : GameManager.Instance.BearOff;
		bear3.Texture = n >= 3 ? GameManager.Instance.BearOn : GameManager.Instance.BearOff;
	}

	public void WiggleLock() {
		if (!wiggling)
			StartCoroutine( Wiggle() );
	}

	private IEnumerator Wiggle() {
		wiggling = true;
		lockPosition = lockIcon.Position;

		float startTime = Time.realtimeSinceStartup;

		while (Time.realtimeSinceStartup - startTime < 0.5f) {
			float refTime = Time.realtimeSinceStartup - startTime;

			lockIcon.Position = lockPosition + new Vector2( 10 * (1 - 2*refTime) * Mathf.Sin( 40*refTime ), 0 );
			yield return 0;
		}

		lockIcon.Position = lockPosition;
		wiggling = false;
	}

	private void OnDisable() {
		if (wiggling) {
			lockIcon.Position = lockPosition;
			wiggling = false;
		}
	}
}
