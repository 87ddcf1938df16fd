/// <summary>
/// Eight encounter effect kinds; Noone comes first, so it is the default zero value.
/// </summary>
public enum EncounterEffectType
{
    Noone,
    Continue, GameoverNoMoney, GameoverNoInheritor,
    PayPercentMoney, LoseHalf, GetRandomMoney, GetWare,
}
