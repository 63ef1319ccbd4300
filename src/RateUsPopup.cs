/*
 * SetParams stores the URL statically for every instance; Rate opens it, then destroys the popup;
 * Open does nothing.
 */
using UnityEngine;

public class RateUsPopup : MonoBehaviour, IAbstractPopup
{
    private static string url;

    public static void SetParams(string url, string email)
    {
        RateUsPopup.url = url;
    }

    public void Open()
    {
    }

    public void Rate()
    {
        Application.OpenURL(url);
        Destroy(gameObject);
    }
}
