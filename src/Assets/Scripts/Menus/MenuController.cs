/*
 * Base for menus the game switches on and off. Activate enables the object and starts the
 * subclass's OnActivate coroutine, and Deactivate runs OnDeactivate and then disables the object.
 * transitioning is set at both starts; subclasses clear it when their entrance ends, and their
 * input handlers check it.
 */
using UnityEngine;
using System.Collections;

// base class for menu controllers
public class MenuController: MonoBehaviour
{
    bool targetActive;

    [SerializeField]
    UITransformNode rootTransform;

    protected bool transitioning = false;

    public void Activate(MenuState previousState)
    {
        targetActive = true;
        transitioning = true;

        gameObject.SetActive(true);
        StartCoroutine(OnActivate(previousState));
    }
    
    protected virtual IEnumerator OnActivate(MenuState previousState)
    {

        transitioning = false;

        yield return 0;
    }

    public void Kill()
    {
        gameObject.SetActive(false);
    }

    public IEnumerator Deactivate(MenuState nextState)
    {
        targetActive = false;
        transitioning = true;

        yield return StartCoroutine(OnDeactivate(nextState));

        // If Activate ran while OnDeactivate was still yielding, targetActive is true again and
        // the menu must stay enabled.
        if(targetActive == false)
        {
            Kill();
        }

    }

    protected virtual IEnumerator OnDeactivate(MenuState nextState)
    {
        yield return 0;
    }

    
}
