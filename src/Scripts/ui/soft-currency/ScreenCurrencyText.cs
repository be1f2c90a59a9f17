/// <summary>Which text of the gacha screen a currency fly-in counts up.</summary>
public enum ScreenCurrencyText
{
    None,
    Soft_Gacha,
    Hard_Gacha,
    Parts_Gacha
}
