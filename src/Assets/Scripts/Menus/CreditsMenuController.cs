/*
 * Plays the credits as a sequence of screens, each faded in over 0.75 s, held, then faded out over
 * 0.75 s. The last screen holds longer, after which the game returns to the main menu. Timing uses
 * realtimeSinceStartup, which Time.timeScale does not affect. A tap on the skip recognizer ends
 * the credits through GameManager at any point.
 */
using UnityEngine;
using System.Collections;

public class CreditsMenuController: MenuController
{
    [SerializeField]
    UITransformNode[] screens;

    [SerializeField]
    UITapGestureRecognizer skip;

    int currentPage;
    float lastTime;
    float timer;

	void Start()
    {
        skip.OnGestureRecognized += Skip;

    }

    public void Skip(int idx)
    {
        GameManager.Instance.SkipCredits();
    }

    /// <summary>
    /// Hides every screen and restarts from the first. lastTime is set here so that the first
    /// Update does not count the time the menu was inactive.
    /// </summary>
    protected override IEnumerator OnActivate(MenuState previousState)
    {
        for (int i = 0; i < screens.Length; i++)
            screens[i].Transparency = 0.0f;

        currentPage = 0;
        timer = 0.0f;
        lastTime = Time.realtimeSinceStartup;

        yield return 0;
        transitioning = false;
    }

    void DisplayDeathText()
    {

    }

    void Update()
    {
        float dt = Time.realtimeSinceStartup - lastTime;

        timer += dt;

        // Applies to every screen except the last: a 0.75 s fade-in (slope 4/3 reaches 1 at 0.75),
        // 4.5 s at full, and a 0.75 s fade-out. The whole cycle is 6 s, after which the timer
        // resets for the next page.
        if (currentPage < screens.Length - 1)
        {
            if (timer < 0.75f)
            {
                screens[currentPage].Transparency = Mathf.Clamp01((4.0f / 3.0f) * timer);
            }
            else if (timer < 5.25f)
            {
                screens[currentPage].Transparency = 1.0f;
            }
            else if (timer < 6.0f)
            {
                screens[currentPage].Transparency = Mathf.Clamp01(1.0f - ((4.0f / 3.0f) * (timer - 5.25f)));
            }
            else
            {
                screens[currentPage].Transparency = 0.0f;
                timer = 0.0f;
                currentPage++;
            }
        }
        else if (currentPage < screens.Length)
        {
            // The last screen uses the same ramps but holds until 8.25 s, for 9 s in total.
            if (timer < 0.75f)
            {
                screens[currentPage].Transparency = Mathf.Clamp01((4.0f / 3.0f) * timer);
            }
            else if (timer < 8.25f)
            {
                screens[currentPage].Transparency = 1.0f;
            }
            else if (timer < 9.0f)
            {
                screens[currentPage].Transparency = Mathf.Clamp01(1.0f - ((4.0f / 3.0f) * (timer - 8.25f)));
            }
            else
            {
                screens[currentPage].Transparency = 0.0f;
                timer = 0.0f;
                currentPage++;
            }
        }
        else
        {
            // Once past the last screen, this runs on every frame in which this component still
            // updates.
            GameManager.Instance.MainMenu();
        }

        lastTime = Time.realtimeSinceStartup;
    }
}
