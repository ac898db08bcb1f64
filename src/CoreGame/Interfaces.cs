/*
 * Level-lifecycle callbacks a gameplay component implements: level start, completion, reset and
 * player death.
 */
using UnityEngine;

public interface IGameplayBehaviour
{
    void OnLevelComplete();
    void OnLevelBegan();
    void ResetLevel();
    void OnPlayerDeath();
}
