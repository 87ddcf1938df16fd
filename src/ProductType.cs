public enum ProductType
{
    Wheat,
    Meat,
    Fish,
    Hop,
    Grape,
    IronOre,
    SilverOre,
    Wood,
    Leather,
    Linen,
    Bread,
    DriedMeat,
    SmokedFish,
    Ale,
    Wine,
    Jewelry,
    Armor,
    Weapon,
    Clothes,
    Spice,
    Gems,
    UnicornHorn,
    Poison,
    Contraband,
    FakeDocuments,
    /// <summary>
    /// Baggage, Wife and Child sit in the product list, so goods code sees them too.
    /// </summary>
    Baggage,
    Wife,
    Child,
}
