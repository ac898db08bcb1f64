/*
 * Drives the in-game HUD. On activation it resets the three bear icons, shows or hides the
 * joystick and jump button according to a GameManager setting, and runs an entry sequence that
 * fades a black overlay out while GameManager.SetTime ramps up to 1. Starting level 0 of world 0
 * or world 1 from level select first plays a full-screen movie. Every frame, Update compares the
 * active level's bear count with the last one shown, swaps filled and unfilled textures, and
 * raises the collected icons' Transparency before springing it back to a base value.
 */
using UnityEngine;
using System.Collections;

public class GameMenuController: MenuController
{
    [SerializeField]
    UITextureNode blackbg;
    
    [SerializeField]
    UITransformNode joystick;
    [SerializeField]
    UITransformNode jump;


    [SerializeField]
    UITextureNode bear1;
    [SerializeField]
    UITextureNode bear2;
    [SerializeField]
    UITextureNode bear3;

    [SerializeField]
    Texture2D bearUnfilled;
    [SerializeField]
    Texture2D bearFilled;

    int lastBearCount = 0;

    float targetTransparency = 0.5f;
    float currentTransparency = 0.5f;
    float transparencySpeed = 0.0f;

    float bearTimer;

    const float BASE_TRANSPARENCY = 0.35f;
    const float ACTIVE_TRANSPARENCY = 0.9f;

    void Start()
    {
    
    }

    protected override IEnumerator OnActivate(MenuState previousState)
    {
        // SetTime(0) here and SetTime(1) at the end bracket every branch below.
        GameManager.Instance.SetTime(0.0f);

        ResetBears();

        SetBearTransparency(BASE_TRANSPARENCY);

        if(GameManager.Instance.OnScreenControls)
        {
            joystick.Transparency = 1.0f;
            jump.Transparency = 1.0f;
        }
        else
        {
            joystick.Transparency = 0.0f;
            jump.Transparency = 0.0f;
        }

        blackbg.Transparency = 1.0f;

        float startTime = Time.realtimeSinceStartup;

        // Returning from pause skips this wait; every other entry holds the black overlay for 0.5
        // s of real time.
        if (previousState != MenuState.Pause)
        {
            while(Time.realtimeSinceStartup-startTime < 0.5f)
            {
                yield return 0;
            }
        }

        if(GameManager.Instance.CurrentLevel == 0 && GameManager.Instance.CurrentWorld == 0 &&
           previousState == MenuState.LevelSelect)
        {
			blackbg.Transparency = 1.0f;
            yield return 0; yield return 0; yield return 0;

            // The intro movie can be cancelled by input only when GetStarCount(0, 0) is above 0;
            // otherwise its controls are hidden.
            if(GameManager.Instance.GetStarCount(0, 0) > 0)
                Handheld.PlayFullScreenMovie ("GameIntro.m4v", Color.black, FullScreenMovieControlMode.CancelOnInput);
            else
                Handheld.PlayFullScreenMovie ("GameIntro.m4v", Color.black, FullScreenMovieControlMode.Hidden);

            yield return 0;

            float start = Time.realtimeSinceStartup;

            // After the movie comes a 2 s ramp in which the overlay goes from 1 to 0 and SetTime
            // goes from 0 to 1; at 1 s both are 0.5.
            while (Time.realtimeSinceStartup-start < 2.0f)
            {
                float val = (Time.realtimeSinceStartup-start);
                blackbg.Transparency = (1.0f-0.5f*val);
                GameManager.Instance.SetTime(0.5f*val);
                yield return 0;
            }
        }
        else if(GameManager.Instance.CurrentLevel == 0 && GameManager.Instance.CurrentWorld == 1 &&
           previousState == MenuState.LevelSelect)
        {
			blackbg.Transparency = 1.0f;

            yield return 0; yield return 0; yield return 0;

            // The world 1 movie can always be cancelled by input.
            Handheld.PlayFullScreenMovie ("GameMiddle.m4v", Color.black, FullScreenMovieControlMode.CancelOnInput);

            yield return 0;

            float start = Time.realtimeSinceStartup;

            while (Time.realtimeSinceStartup-start < 2.0f)
            {
                float val = (Time.realtimeSinceStartup-start);
                blackbg.Transparency = (1.0f-0.5f*val);
                GameManager.Instance.SetTime(0.5f*val);
                yield return 0;
            }
        }
        else
        {
            // For other entries, a 0.25 s fade moves the overlay from 1 to 0 and time from 0 to 1
            // at four times real-time speed. From pause there is no fade, and the two lines after
            // this block set both values at once.
            if(previousState != MenuState.Pause)
            {
				blackbg.Transparency = 1.0f;

                startTime = Time.realtimeSinceStartup;

                while(Time.realtimeSinceStartup-startTime < 0.25f)
                {
                    float val = Time.realtimeSinceStartup-startTime;
                    blackbg.Transparency = (1.0f - 4.0f*val);
                    GameManager.Instance.SetTime(Mathf.Clamp01(4.0f*val));
                    yield return 0;
                }
            }
        }

        blackbg.Transparency = 0.0f;
        GameManager.Instance.SetTime(1.0f);

    }

    /// <summary>
    /// Polls the bear count, treating it as 0 when there is no active level. Any change, up or
    /// down, updates the textures and restarts the 3 s highlight.
    /// </summary>
    void Update()
    {
        bearTimer += Time.deltaTime;

        int count = 0;

        if (GameManager.Instance.ActiveLevel != null)
            count = GameManager.Instance.ActiveLevel.BearCount;

        if(count != lastBearCount)
        {
            lastBearCount = count;

            targetTransparency = ACTIVE_TRANSPARENCY;
            bearTimer = 0.0f;

            // Counts outside 0 to 3 leave the textures unchanged.
            switch (count)
            {
                case 0:
                    bear1.Texture = bearUnfilled;
                    bear2.Texture = bearUnfilled;
                    bear3.Texture = bearUnfilled;
                    break;
                case 1:
                    bear1.Texture = bearFilled;
                    bear2.Texture = bearUnfilled;
                    bear3.Texture = bearUnfilled;
                    break;
                case 2:
                    bear1.Texture = bearFilled;
                    bear2.Texture = bearFilled;
                    bear3.Texture = bearUnfilled;
                    break;
                case 3:
                    bear1.Texture = bearFilled;
                    bear2.Texture = bearFilled;
                    bear3.Texture = bearFilled;
                    break;
            }
        }

        // After 3 s without a change, the target drops back to the base value.
        if(bearTimer > 3.0f)
        {
            targetTransparency = BASE_TRANSPARENCY;
        }

        // The branches pass different constants to SpringSmooth (0.2 when rising, 1.0 when
        // falling), and transparencySpeed carries its state between frames. When current equals
        // target, neither branch runs and nothing is rewritten.
        if(currentTransparency < targetTransparency)
        {
            currentTransparency = Smoothing.SpringSmooth(currentTransparency, targetTransparency,
                                                         ref transparencySpeed, 0.2f, Time.deltaTime);
            SetBearTransparency(currentTransparency);
        }
        else if(currentTransparency > targetTransparency)
        {
            currentTransparency = Smoothing.SpringSmooth(currentTransparency, targetTransparency,
                                                         ref transparencySpeed, 1.0f, Time.deltaTime);
            SetBearTransparency(currentTransparency);
        }
    }

    /// <summary>
    /// Applies val only to the icons of collected bears; uncollected ones stay at
    /// BASE_TRANSPARENCY. With a count of 0, every icon stays at the base value, so the highlight
    /// has no visible effect.
    /// </summary>
    void SetBearTransparency(float val)
    {
        switch(lastBearCount)
        {
            case 0:
                bear1.Transparency = BASE_TRANSPARENCY;
                bear2.Transparency = BASE_TRANSPARENCY;
                bear3.Transparency = BASE_TRANSPARENCY;
                break;
            case 1:
                bear1.Transparency = val;
                bear2.Transparency = BASE_TRANSPARENCY;
                bear3.Transparency = BASE_TRANSPARENCY;
                break;
            case 2:
                bear1.Transparency = val;
                bear2.Transparency = val;
                bear3.Transparency = BASE_TRANSPARENCY;
                break;
            case 3:
                bear1.Transparency = val;
                bear2.Transparency = val;
                bear3.Transparency = val;
                break;

        }
    }

    /// <summary>
    /// Resets only the textures and lastBearCount; currentTransparency, targetTransparency and
    /// bearTimer keep their earlier values.
    /// </summary>
    void ResetBears()
    {
        lastBearCount = 0;
        bear1.Texture = bearUnfilled;
        bear2.Texture = bearUnfilled;
        bear3.Texture = bearUnfilled;
    }
}
