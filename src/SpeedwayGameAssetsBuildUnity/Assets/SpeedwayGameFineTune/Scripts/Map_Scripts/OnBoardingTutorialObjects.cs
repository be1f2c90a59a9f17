[System.Serializable]
public class OnBoardingTutorialObjects
{
}
