/*
 * InputData pairs a screen position with a frame delta time; the factory always returns a
 * TouchTracker.
 */
using UnityEngine;

public struct InputData
{
    public Vector2 Position;
    public float DeltaTime;

    public InputData(Vector2 position, float deltaTime)
    {
        Position = position;
        DeltaTime = deltaTime;
    }
}

public static class InputTrackerFactory
{
    public static IInputTracker Create()
    {
        return new TouchTracker();
    }
}
