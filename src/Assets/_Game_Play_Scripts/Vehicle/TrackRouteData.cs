using System;
using UnityEngine;

/// <summary>
/// One tile of a track's route: its place on the track grid, the compass direction the route leaves it by,
/// its surface, and whether a smashable prop stands in its middle or a hot lap zone lies over it.
/// </summary>
[Serializable]
public class TrackRouteData
{
    public int hAxis;
    public int vAxis;
    public Direction Direction;
    public TrackSurfaceTypes surfaceType;
    public bool smashableProp;
    public bool hotLapZone;

    /// <summary>The world direction of a compass direction (Up is +z, Right is +x).</summary>
    public static Vector3 GetUnityDirection(Direction direction)
    {
        switch (direction)
        {
            case Direction.Right:
                return Vector3.right;
            case Direction.Down:
                return Vector3.back;
            case Direction.Left:
                return Vector3.left;
            case Direction.Up:
            default:
                return Vector3.forward;
        }
    }

    /// <summary>The euler angles of a vehicle heading in a compass direction.</summary>
    public static Vector3 GetHeading(Direction direction)
    {
        return new Vector3(0f, 90f * (int)direction, 0f);
    }
}
