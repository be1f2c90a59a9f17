public class StorePageV2 : SprintUIScreen
{
}
