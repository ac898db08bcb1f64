/*
 * Connects the game screen's touch controls to the player: a virtual analog stick sets horizontal
 * motion, a press recognizer triggers jumps, and a tap recognizer pauses through GameManager.
 * Start scales the stick and jump button to the screen's physical size and places the stick
 * background at fixed offsets from the left edge and the UIScreenHeight edge. LateUpdate fades the
 * jump button's flash back to zero after each press.
 */
using UnityEngine;

// controls in the game UI
public class GameControls : MonoBehaviour
{
    [SerializeField]
    UIAnalogStickRecognizer horizontalMotion;
    [SerializeField]
    UIPressGestureRecognizer jumpBtn;
    [SerializeField]
    UITransformNode joystickBG;
    [SerializeField]
    UITransformNode joystickSize;
    [SerializeField]
    UITransformNode joystickThumb;
    [SerializeField]
    UITransformNode jump;
    [SerializeField]
    UITransformNode jumpGraphics;
    [SerializeField]
    UITapGestureRecognizer pause;

    Vector2 totalScroll;
    Vector2 position;

    void Start()
    {
        horizontalMotion.OnGestureBegan += BeginScroll;
        horizontalMotion.OnGestureChanged += ApplyHorizontalMotion;
        horizontalMotion.OnGestureRecognized += CompleteHorizontal;
        horizontalMotion.OnGestureFailed += CompleteHorizontal;
        horizontalMotion.OnGestureCanceled += CompleteHorizontal;

        jumpBtn.OnGestureRecognized += Jump;

        pause.OnGestureRecognized += Pause;

        UpdateControlSize();

        joystickBG.Position = new Vector2(40.0f + 0.5f * joystickSize.WorldSize.x, 
                                          UICamera.UIScreenHeight - 0.5f * joystickSize.WorldSize.y - 20.0f);

    }

    /// <summary>
    /// Converts 324 UI points at the current UI scale to physical inches, then takes half the
    /// average of 1 and the inverse of that size. Example: 2 inches gives xd 0.5 and scale 0.5 ×
    /// (0.5 + 0.25) = 0.375; 1 inch gives 0.5.
    /// </summary>
    void UpdateControlSize()
    {
        // calc inches from points

        var sz = InputHandling.PixelsToInches(324.0f * UICamera.UIScale);

        var xd = 1.0f / sz;
        var scale = 0.5f * (0.5f + 0.5f * xd);

        jump.Scale = joystickBG.Scale = scale;

    }

    void Pause(int idx)
    {
        GameManager.Instance.Pause();
    }

    void BeginScroll(int idx)
    {
        ApplyHorizontalMotion(idx);
    }

    void ApplyHorizontalMotion(int idx)
    {
        Vector2 v = horizontalMotion.Value;

        // Motion is 4 × UIScale × the drag in inches, clamped to -1..1; at UIScale 1, a 0.125 inch
        // drag gives 0.5. The thumb graphic moves up to 100 UI units either way.
        float x = Mathf.Clamp(4.0f * UICamera.UIScale * InputHandling.PixelsToInches(v.x), -1.0f, 1.0f);

        joystickThumb.Position = new Vector2(x*100.0f, 0.0f);

        PlayerControl.Instance.SetMotionFromController(x);

    }

    /// <summary>
    /// Recognized, failed and cancelled all land here, so any end of the gesture stops the player
    /// and recentres the thumb.
    /// </summary>
    void CompleteHorizontal(int idx)
    {
        PlayerControl.Instance.SetMotionFromController(0.0f);
        joystickThumb.Position = Vector2.zero;
        
    }

    void Jump(int idx)
    {
        jumpGraphics.Transparency = 0.5f;
        // The spring velocity is reset so each flash starts its decay from rest.
        tVelocity = 0.0f;
        PlayerControl.Instance.SetJump();
    }
    float tVelocity = 0.0f;
    void LateUpdate()
    {
        // The graphic flashes to 0.5 on each press and springs toward 0; SpringSmooth stops being
        // called once the value is exactly 0.
        if (jumpGraphics.Transparency != 0.0f)
        {
            jumpGraphics.Transparency = 
                        Smoothing.SpringSmooth(jumpGraphics.Transparency,
                                0.0f,
                                ref tVelocity,
                                0.5f,
                                Time.deltaTime);
        }
    }
        

}
