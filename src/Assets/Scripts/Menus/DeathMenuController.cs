/*
 * Runs the screen shown after the player dies. On activation it picks a malaria fact, then over
 * 3.5 s of real time it dims the scene, staggers in the title, donate text and buttons, and drives
 * GameManager.SetTime down from 1 to 0. Only after that sequence does transitioning clear, and the
 * retry, level-select and donate handlers act only then. Once ready, Update makes the donate text
 * pulse.
 */
using UnityEngine;
using System.Collections;

public class DeathMenuController: MenuController
{
    [SerializeField]
    UITransformNode blackout;
    [SerializeField]
    UITransformNode retry;
    [SerializeField]
    UITransformNode menu;
    [SerializeField]
    UITransformNode title;

    [SerializeField]
    UITapGestureRecognizer onResume;
    [SerializeField]
    UITapGestureRecognizer onQuit;
    [SerializeField]
    UITapGestureRecognizer onGive;

    [SerializeField]
    UITextNode text;
    [SerializeField]
    UITextNode donateText;

    /// <summary>
    /// Facts are shown in order on successive deaths, then picked at random. Some entries appear
    /// more than once, which raises their share of the random picks.
    /// </summary>
    string[] deathText = {"Today 1.4 million people will contract malaria. 1,800 will die.",
    "Malaria is a mosquito-borne disease caused by a parasite called Plasmodium",
    "An estimated 70% of malaria deaths are children under 5.",
    "Malaria is spread by pregnant female mosquitoes looking for a blood meal.",
    "3.3 billion people, half of the world's population, are at risk for malaria.",
    "Malaria is the single greatest drag on the African economy.",
    "The most effective way to prevent malaria is to sleep under a long-lasting insecticide treated net.",
    "The mosquito species Anopheles Gambiae has evolved to prefer feeding on humans.",
    "The malaria parasite ruptures and destroys red blood cells, causing severe anemia.",
    "A child dies every minute due to malaria.",
    "The most effective way to prevent malaria is to sleep under a long-lasting insecticide treated net.",
    "In order to reproduce, Plasmodium must be transmitted from human to mosquito.",
    "1 long-lasting insecticide treated net protects 2 people and lasts 3 years.",
    "Half of the world’s population, 3.3 billion people, are at risk for malaria.",
    "The most effective way to prevent malaria is to sleep under a long-lasting insecticide treated net.",
    "In Ntcheu, Malawi, malaria levels dropped by 50% four months after net distribution.",
    "Malaria can cause kidney or liver failure, or ruptured spleen.",
    "Malaria is the #1 killer of pregnant women. Globally.",
    "There is currently no vaccine for malaria.",
    "As the parasite invades the blood stream, cycles of fever, chills and vomiting develop.",
    "A child dies every minute due to malaria.",
    "The most effective way to prevent malaria is to sleep under a long-lasting insecticide treated net.",
    "In a Ugandan village in Kakoro, nets turned 357 malaria cases per month to just 7."
    };

    /// <summary>
    /// Only ever increases, so the in-order phase happens once per instance of this component.
    /// </summary>
    int deathIdx;

    void Start()
    {
        onQuit.OnGestureRecognized += GotoLevelSelect;
        onResume.OnGestureRecognized += Retry;
        onGive.OnGestureRecognized += Donate;
    }

    void Donate(int idx)
    {
        // Ignored during the entrance animation, like the two handlers further down.
        if (!transitioning)
            GameManager.Instance.Donate("/death");
    }

    float fade;
    float lastTime;
    bool ready;

    void Update()
    {
        if (ready)
        {
            // Uses real time because OnActivate drives GameManager.SetTime toward 0.
            float dt = Time.realtimeSinceStartup - lastTime;

            fade += 2.0f * dt;

            // fade grows by 2 radians per second, so the pulse repeats every π seconds and stays
            // between 0.6 and 1.0.
            donateText.Transparency = 0.8f + 0.2f * Mathf.Cos(fade);

            lastTime = Time.realtimeSinceStartup;
        }
    }

    float deathTimer;

    protected override IEnumerator OnActivate(MenuState previousState)
    {
        DisplayDeathText();

        blackout.Transparency = 0.0f;
        deathTimer = Time.realtimeSinceStartup;

        retry.Transparency = 0.0f;
        menu.Transparency = 0.0f;
        title.Transparency = 0.0f;

        ready = false;

        // The blackout eases to 0.7 over the first 2 s, and SetTime falls from 1 to 0 over the
        // same span. The title starts at 0.3 s and is full at 2.3 s, the donate text starts at 1.9
        // s and reaches 0.8 of its half-speed ramp by 3.5 s, and both buttons start at 2.3 s and
        // are full by 3.3 s.
        while(Time.realtimeSinceStartup - deathTimer < 3.5f)
        {
            float t = Time.realtimeSinceStartup - deathTimer;
            float val = Mathf.Clamp01(0.5f * t);
            
            blackout.Transparency = 0.7f * Smoothing.SinusoidalEaseOut(val);
            title.Transparency = Smoothing.SinusoidalEaseOut(0.5f * (t - 0.3f));
            donateText.Transparency = Smoothing.SinusoidalEaseOut(0.5f * (t  - 1.9f));
            retry.Transparency = Smoothing.SinusoidalEaseOut(t - 2.3f);
            menu.Transparency = Smoothing.SinusoidalEaseOut(t - 2.3f);

            GameManager.Instance.SetTime(Mathf.Clamp01(1.0f - Smoothing.SinusoidalEaseOut(val)));

            yield return 0;
        }

        // Starts the donate pulse. The buttons are then set to full so their final value does not
        // depend on the timing of the last loop frame.
        ready = true;
        

        transitioning = false;

        retry.Transparency = 1.0f;
        menu.Transparency = 1.0f;

    }

    /// <summary>
    /// Facts are shown in order first. After the last one, Random.Range with an exclusive upper
    /// bound picks any index from the whole array.
    /// </summary>
    void DisplayDeathText()
    {
        if(deathIdx < deathText.Length)
        {
            text.Text = deathText[deathIdx];
            deathIdx++;
        }
        else
        {
            text.Text = deathText[Random.Range(0, deathText.Length)];
        }
    }
    
    void GotoLevelSelect(int idx)
    {
        if(!transitioning)
            GameManager.Instance.LevelSelect();
    }

    void Retry(int idx)
    {
        if(!transitioning)
            GameManager.Instance.ReloadLevel();
    }

}
