public class MetaTileData
{
}
