public enum DriverPositions
{
    City,
    City_ReturnWin,
    Pre_Race,
    PostRace_Win,
    PostRace_Loss
}
