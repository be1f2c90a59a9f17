public class SectorHolder
{
}
