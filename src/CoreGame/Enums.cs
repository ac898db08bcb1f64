using UnityEngine;

/// <summary>
/// Add enums here for global use without polluting other namespaces.
/// </summary>

//@Enum-Generator(Stripped)
public enum UIShader
{
    Normal,
    Normal8Bit,
    Additive,
    Additive8Bit,
    Multiplicative,
    Multiplicative8Bit,
    DepthMask,
    NormalSolid,
    DepthMaskCutout,
    MultiplicativeDouble
}
//@Enum-Generator(Stripped)
public enum GestureState
{
    None,
    Possible,
    Began,
    Changed,
    Recognized,
    Failed,
    Canceled
}
//@Enum-Generator
public enum UITextLayout
{
    Dynamic,
    DynamicWrap,
    StaticWrap,
}
//@Enum-Generator
public enum CurveType
{
    Open,
    Closed
}
// These are the states concerned with navigation through the different game
// menus (the states refer to what the game is doing; Game in this context
// meaning "all segments of the game proper, that is, playing a level,
// successfully or not"):
public enum MenuState
{
    None = 0,
    Home = 1,
    WorldSelect = 2,
    LevelSelect = 3,
    Game = 4,
    Pause = 5,
    Dead = 6,
    LevelComplete = 7,
    Options = 8,
    Credits = 9
}

public enum LightLayer
{
    All = 0,
    Foreground = 1,
    Background = 2,
    Walls = 3
}
//@Enum-Generator
public enum ScrollMode
{
    Vertical,
    Horizontal,
    Both
}

public enum MosquitoMode
{
    Patrol,
    Pursuit,
    Attack
}
