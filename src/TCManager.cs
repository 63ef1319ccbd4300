/*
 * Starts the plain plugin only when no APManager exists, so it doesn't run twice.
 */
using UnityEngine;

public class TCManager : MonoBehaviour
{
	void Start()
	{
		if (FindObjectOfType(typeof(APManager)))
		{
			Destroy(gameObject);
		}
		else
			TCPlugin.Init();
	}
}
