/*
 * Holds the transform the camera follows; VehicleController.Init assigns it.
 */
using UnityEngine;

public class DriftCam : MonoBehaviour
{
    public Transform target;
}
