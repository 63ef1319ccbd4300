/*
 * Instance is the last awoken instance, else the first found in the scene, then cached.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
    private static T instance;

    public static T Instance => instance ? instance : instance = FindObjectOfType<T>();

    protected virtual void Awake()
    {
        instance = (T)this;
    }
}
