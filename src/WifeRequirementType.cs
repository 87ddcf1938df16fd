/// <summary>
/// Twelve wife requirement kinds; the blank line after Payload leaves numbering unbroken, so
/// Wareload is four.
/// </summary>
public enum WifeRequirementType
{
    HasMoney,
    Longlived,
    Reputated,
    Payload,

    Wareload,
    GuildLevel,
    HasPerk,
    PerksAmount,
    GoodPerksAmount,
    BadPerksAmount,
    HasPerkLevel,
    HasEstate,
}
