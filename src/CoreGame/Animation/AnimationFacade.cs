/*
 * Empty MonoBehaviour base class that UIAnimationFacade derives from.
 */
using UnityEngine;

public class AnimationFacade : MonoBehaviour
{
}
