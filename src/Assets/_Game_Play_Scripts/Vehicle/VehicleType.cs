public enum VehicleType
{
    None,
    Sprint_Car,
    Sprint_Racer,
    Sprint_Truck,
    RC_Car
}
