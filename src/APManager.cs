/*
 * Starts the Android plugin with its GDPR step when the scene starts.
 */
using UnityEngine;

public class APManager : MonoBehaviour
{
	private void Start()
	{
		TCPlugin.InitWithGDPR();
	}
}
