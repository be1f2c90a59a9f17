public enum SprintGameMode
{
    Standard_Play,
    Special_Event,
    PVP
}
