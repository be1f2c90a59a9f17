/// <summary>
/// The kinds of thing a vehicle can hit, each with its own collision particles.
/// </summary>
public enum CollisionGroup
{
    Default,
    Barrier
}
