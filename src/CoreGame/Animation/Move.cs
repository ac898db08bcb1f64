using UnityEngine;

/// <summary>
/// Apex of the hierarchy of UI animation elements.
/// A move switches between the states of the corresponding panel, e.g. it toggles the active state of an options panel.
/// Because of that it has to define the timeline switch for all Children of its parent panel.
/// </summary>
[System.Serializable]
public class Move
{
    /// <summary>
    /// Set in the Inspector, since Move is serializable.
    /// </summary>
    public AnimatedTimeline[] timelines;
}
