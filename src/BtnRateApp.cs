/*
 * Clicking raises a static event with the configured URL and email for any subscriber.
 */
using System;
using UnityEngine;

public class BtnRateApp : MonoBehaviour
{
    public static event Action<string, string> OnCallRateAppPopup;

    [SerializeField] private string url;
    [SerializeField] private string email;

    public void OnClick()
    {
        OnCallRateAppPopup?.Invoke(url, email);
    }
}
