/*
 * Attaches nine manager components to this GameObject whenever it is enabled. AddComponent is
 * called again on every enable, not only the first. Every type listed must be a Component for
 * AddComponent to accept it.
 */
using System.Collections.Generic;
using UnityEngine;
using StateMachine;

/// <summary>
/// This class Contains all the Manager List on the Game object.
/// </summary> 

public class Managers : MonoBehaviour
{
    void OnEnable()
    {
        AddManagerScripts();
    }

    private void AddManagerScripts()
    {
        gameObject.AddComponent<AnimationManager>();
        gameObject.AddComponent<BotMoveManager>();
        gameObject.AddComponent<LeaderboardUIManager>();
        gameObject.AddComponent<IAPManager>();
        gameObject.AddComponent<PowerupUIManager>();
        gameObject.AddComponent<MiniGameStateMachineManager>();
        gameObject.AddComponent<WordStrikeManager>();
        gameObject.AddComponent<WordStrikeBotMoveManager>();
        gameObject.AddComponent<WordStrikeSelfMoveManager>();
    }
}
