/*
 * Plays one serialized clip on this object's Animation component: the left mouse button plays it
 * forward at normal speed, and the right button plays it backward from its end at 2.5 times speed.
 */
using UnityEngine;

public class AnimatedTimeline : MonoBehaviour
{
    #region Fields
    private Animation animation;

    private AnimationClip onPageActive;
    private AnimationClip onPanelActive;
    [SerializeField]
    private AnimationClip onMoveActive;
    private AnimationClip onMovePassive;
    private AnimationClip onPanelPassive;
    private AnimationClip onPagePassive;
    #endregion

    #region Methods
    void Awake()
    {
        animation = GetComponent<Animation>();
    }

    public void PlayForward()
    {
        animation[onMoveActive.name].speed = 1;
        animation.Play(onMoveActive.name);
    }

    public void PlayReverse(float time)
    {
        // Starts at the given time and runs at speed -2.5, so a 5-second clip started at 5 returns
        // to its start in 2 seconds.
        animation[onMoveActive.name].time = time;
        animation[onMoveActive.name].speed = -1 * 2.5f;
        animation.Play(onMoveActive.name);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            PlayForward();
        }
        if (Input.GetKeyDown(KeyCode.Mouse1))
        {
            PlayReverse(onMoveActive.length);
        }
    }
    #endregion
}
