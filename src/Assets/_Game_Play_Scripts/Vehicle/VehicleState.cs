public enum VehicleState
{
    None,
    Accelerating,
    Decelerating,
    Turning_Left,
    Turning_Right,
    Straight_Forward,
    Jumping,
    Landed,
    Crashing,
    Finished
}
