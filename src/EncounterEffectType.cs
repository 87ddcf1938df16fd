public enum EncounterEffectType
{
    /// <summary>
    /// Noone is 0, so an unset effect field reads as Noone.
    /// </summary>
    Noone,
    Continue, GameoverNoMoney, GameoverNoInheritor,
    PayPercentMoney, LoseHalf, GetRandomMoney, GetWare,
}
