/*
 * Wraps static calls into Android Java classes: both entry points fetch Unity's current activity
 * and queue the plugin's run method on its UI thread, and the GDPR variant then also shows the
 * consent initializer. On other platforms both return at once.
 */
using System;
using UnityEngine;

public class TCPlugin
{
	public const string Version = "8-1.28";

	private const string pluginClassName = "com.quasato.driftracertuner2018.Runable";
	private const string methodName = "run";
	private const string pluginGdprClassName = "com.quasato.driftracertuner2018.ApGDPRInitializer";

	public static void Init()
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}

		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject curActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaClass pluginClass = new AndroidJavaClass(pluginClassName);

		// The lambda runs later on the Android UI thread, using the class and activity references
		// captured here.
		var runnable = new AndroidJavaRunnable(() => { pluginClass.CallStatic(methodName, curActivity); });
		curActivity.Call("runOnUiThread", runnable);
	}

	public static void InitWithGDPR()
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}

		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject curActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaClass pluginClass = new AndroidJavaClass(pluginClassName);
		AndroidJavaClass gdprClass = new AndroidJavaClass(pluginGdprClassName);

		var runnable = new AndroidJavaRunnable(() =>
		{
			pluginClass.CallStatic(methodName, curActivity);

			// Runs after the plugin call inside the same runnable, so consent setup follows it on
			// the UI thread.
			AndroidJavaObject gdpr = gdprClass.CallStatic<AndroidJavaObject>("getInstance");
			gdpr.Call("initAndShowApGdpr", curActivity);
		});
		curActivity.Call("runOnUiThread", runnable);
	}
}
