public class GarageCarousel
{
}
