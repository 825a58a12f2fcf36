/// <summary>
/// Internal rarity tiers ordered Common, Uncommon, Rare, with Common as default.
/// </summary>
enum RarityType
{
        Common,
        Uncommon,
        Rare
}
