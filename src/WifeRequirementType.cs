public enum WifeRequirementType
{
    HasMoney,
    Longlived,
    Reputated,
    /// <summary>
    /// The blank line does not affect numbering; Wareload directly follows Payload.
    /// </summary>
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
