// The start: does the phone's and the Unity player's part. It builds the scenes, runs the frames
// (60 a second), takes touches typed on standard input and prints the screen.
// Commands, one a line: wait SECONDS, tap NAME, press NAME, drag NAME DX DY, release, right, look, quit.
// Arguments: "debug" and "trailer" turn on GameManager's scene settings of those names.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public class GameStart
{
    /// <summary>
    /// The pointer is held in UI points with y down, as WorldPosition gives them, and is turned
    /// into pixels only in Frame.
    /// </summary>
    Vector2 pointer;
    /// <summary>
    /// Stays true after press or drag until release or the next touch.
    /// </summary>
    bool held;
    /// <summary>
    /// Starts null, so the first frame prints the menu state; afterwards only changes are printed.
    /// </summary>
    string lastState;

    // A fresh game at its splash scene, with the scene settings named.
    public GameStart(params string[] settings)
    {
        // The scenes must be registered before scene 0 is loaded, and the flags set before
        // registering.
        Engine.Reset();
        Scenes.DebugMode = settings.Contains("debug");
        Scenes.TrailerMode = settings.Contains("trailer");
        Scenes.Register();
        Engine.LoadScene(0);
    }

    public static void Main(string[] args)
    {
        GameStart game = new GameStart(args);
        string line;
        // Stops at end of input or at quit; either way the preferences are saved afterwards.
        while ((line = Console.ReadLine()) != null && game.Execute(line)) { }
        PlayerPrefs.Save();   // as Unity's player does when the application quits
    }

    public string State
    {
        // Reports "Splash" until a GameManager exists.
        get { return GameManager.Instance != null ? GameManager.Instance.MenuState.ToString() : "Splash"; }
    }

    // Runs one command; false when it is quit.
    public bool Execute(string line)
    {
        // A null separator splits on any whitespace, and dropping empty entries makes repeated
        // spaces harmless.
        string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        float seconds, dx = 0f, dy = 0f;
        if (words.Length == 0) return true;
        switch (words[0])
        {
            case "quit": return false;
            case "look": Look(); return true;
            // A frame with the button up, so held recognizers get TouchUp at the current pointer.
            case "release": held = false; Frame(); return true;
            // One frame with the right button down, then one with it up; the left button keeps its
            // state.
            case "right": Frame(true); Frame(); return true;
            case "wait":
                if (words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                {
                    // Rounded to whole frames: at 60 frames a second, wait 0.5 runs 30 frames and
                    // wait 0.001 runs none.
                    for (int i = 0; i < Math.Round(seconds / Engine.FrameTime); i++) Frame();
                    return true;
                }
                // Bad arguments fall through to the usage message.
                break;
            case "tap":
            case "press":
                if (words.Length == 2)
                {
                    // A tap is a frame down followed by a frame up; press leaves the finger down
                    // for a later drag or release.
                    if (Touch(words[1]) && words[0] == "tap") { held = false; Frame(); }
                    return true;
                }
                break;
            case "drag":
                if (words.Length == 4 && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out dx)
                    && float.TryParse(words[3], NumberStyles.Float, CultureInfo.InvariantCulture, out dy))
                {
                    // The second frame moves the held pointer by DX, DY in UI points, so the
                    // recognizers see TouchMove; the finger stays down.
                    if (Touch(words[1])) { pointer += new Vector2(dx, dy); Frame(); }
                    return true;
                }
                break;
        }
        Console.WriteLine("unknown command: " + line.Trim() + " (wait SECONDS, tap NAME, press NAME, drag NAME DX DY, release, right, look, quit)");
        return true;
    }

    // Puts a finger down on the named UI node for one frame.
    bool Touch(string name)
    {
        // Among active objects with that name and a UITransformNode, those with a recognizer sort
        // first (false orders before true); otherwise the first in Engine.Objects wins, as OrderBy
        // is stable.
        UITransformNode node = Engine.Objects.Where(go => go.name == name && go.activeInHierarchy)
            .Select(go => go.GetComponent<UITransformNode>()).Where(n => n != null)
            .OrderBy(n => n.GetComponent<UIGestureRecognizer>() == null).FirstOrDefault();
        if (node == null)
        {
            Console.WriteLine("nothing named " + name + " to touch here");
            return false;
        }
        // Lifting any held finger first makes the next frame a fresh button down rather than a
        // move.
        if (held) Execute("release");
        pointer = node.WorldPosition;
        held = true;
        Frame();
        return true;
    }

    // One frame with the pointer where it is; rightButton holds the right mouse button down in it.
    void Frame(bool rightButton = false)
    {
        // Inverse of UICamera.Update: scales UI points back to pixels and flips y up.
        Input.SetPointer(new Vector2(pointer.x * UICamera.UIScale, Screen.height - pointer.y * UICamera.UIScale), held, rightButton);
        Engine.RunFrame();
        // The assignment inside the expression updates lastState only when the state has changed.
        if (State != lastState) Console.WriteLine("menu: " + (lastState = State));
    }

    static string F(float v) { return v.ToString("0.00", CultureInfo.InvariantCulture); }

    void Look()
    {
        Console.WriteLine("menu: " + State);
        foreach (UITransformNode node in Engine.Objects.Where(go => go.activeInHierarchy).Select(go => go.GetComponent<UITransformNode>()))
        {
            // Nodes with an effective alpha of 0.005 or less are treated as hidden.
            if (node == null || node.WorldTransparency <= 0.005f) continue;
            string line = "  " + node.name + (node.GetComponent<UIGestureRecognizer>() != null ? " [tap]" : "");
            UITextNode text = node as UITextNode;
            UITextureNode texture = node as UITextureNode;
            if (text != null) line += " \"" + text.Text + "\"";
            if (texture != null && texture.Texture != null) line += " " + texture.Texture.name;
            // The fill is shown only when less than the full width is drawn.
            if (texture != null && texture.RelativeSize.x < 1f) line += " filled " + F(texture.RelativeSize.x);
            if (node.WorldTransparency < 0.995f) line += " alpha " + F(node.WorldTransparency);
            Animation animation = node.GetComponent<Animation>();
            // Only animated nodes report their local position, with "moving" added while the
            // animation plays.
            if (animation != null) line += " at (" + F(node.Position.x) + ", " + F(node.Position.y) + ")";
            if (animation != null && animation.isPlaying) line += " moving";
            Console.WriteLine(line);
        }
        PlayerControl player = PlayerControl.Instance;
        if (player != null && player.gameObject.activeInHierarchy && GameManager.Instance.ActiveLevel != null)
        {
            string state = player.Grounded ? "grounded" : "in the air";
            if (player.Jump) state += ", jumping";
            if (player.DoubleJump) state += ", double jumping";
            if (player.FlutterJump) state += ", fluttering";
            if (player.Rope) state += ", on a rope";
            if (player.InMosquitoNet) state += ", in a net";
            if (player.Mosquito) state += ", caught by a mosquito";
            if (player.Acid) state += ", in acid";
            if (player.Electrocuted) state += ", electrocuted";
            if (GameManager.Instance.PlayerIsDead) state += ", dead";
            Console.WriteLine("player: at (" + F(player.Position.x) + ", " + F(player.Position.y) + ") velocity ("
                + F(player.Velocity.x) + ", " + F(player.Velocity.y) + ") " + state);
            Console.WriteLine("bears: " + GameManager.Instance.ActiveLevel.BearCount + " / 3");
        }
        foreach (AudioSource source in Engine.Objects.Select(go => go.GetComponent<AudioSource>()))
            if (source != null && source.isPlaying)
                Console.WriteLine("sound: " + source.clip.name + " volume " + F(source.volume * AudioListener.volume) + " pan " + F(source.pan));
    }
}
