/// <summary>
/// Three child avatar styles, with the same member names and order as FemaleAvatar and MaleAvatar.
/// </summary>
public enum ChildAvatar
{
    Peasant,
    Gypsy,
    Monk,
}
