public class SectorHandler
{
}
