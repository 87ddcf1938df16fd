/// <summary>
/// Three female avatar styles, with the same member names and order as MaleAvatar.
/// </summary>
public enum FemaleAvatar
{
    Peasant,
    Gypsy,
    Monk,
}
