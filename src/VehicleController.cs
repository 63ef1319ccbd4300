/*
 * Applies vehicle stats to the car controller and scores drifts: while the engine runs above speed
 * 20 with steering beyond 0.5 either way, points build up as speed times time, and when the drift
 * stops they move into score.
 */
using System;
using UniRx;
using UnityEngine;

public class VehicleController : MonoBehaviour
{
    public IntReactiveProperty score = new IntReactiveProperty(0);
    public IntReactiveProperty collectedPointsDrift = new IntReactiveProperty(0);
    private float driftPoints;

    public RCC_CarControllerV3 Rcc => GetComponent<RCC_CarControllerV3>();
    public bool HeadLightsOn { get; set; }

    public void Init(DriftCam cam, float speed = 200f, float handling = 40f, float acceleration = 1500f, float braking = 2000f)
    {
        cam.target = transform;
        Rcc.maxspeed = speed;
        Rcc.steerAngle = handling;
        Rcc.engineTorque = acceleration;
        Rcc.brakeTorque = braking;
    }

    void Update()
    {
        if (Rcc.engineRunning && Rcc.speed > 20f && Math.Abs(Rcc.steerInput) > 0.5f)
        {
            // At speed 60 for one second this gives 60 points, shown truncated in
            // collectedPointsDrift.
            driftPoints += Rcc.speed * Time.deltaTime;
            collectedPointsDrift.Value = (int)driftPoints;
        }
        else if (driftPoints > 0)
        {
            score.Value += collectedPointsDrift.Value;
            collectedPointsDrift.Value = 0;
            driftPoints = 0;
        }
    }

    public void Stop()
    {
        Rcc.engineRunning = false;
        Rcc.speed = 0;
    }
}
