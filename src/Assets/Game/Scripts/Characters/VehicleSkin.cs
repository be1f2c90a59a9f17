[System.Serializable]
public class VehicleSkin
{
}
