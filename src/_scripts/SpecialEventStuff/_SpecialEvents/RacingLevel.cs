public enum RacingLevel
{
    None,
    Rookie,
    Pro,
    Elite,
    Personal_Best
}
