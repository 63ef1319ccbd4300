/*
 * CheatWinLevel raises the static OnWinLevel event for any subscriber.
 */
using System;
using UnityEngine;

public class LocationType : MonoBehaviour
{
    public static event Action OnWinLevel;

    [EasyButtons.Button]
    void CheatWinLevel()
    {
        OnWinLevel?.Invoke();
    }
}
