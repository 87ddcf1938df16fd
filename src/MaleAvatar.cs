/// <summary>
/// Three male avatar styles, in the same order as ChildAvatar and FemaleAvatar.
/// </summary>
public enum MaleAvatar
{
    Peasant,
    Gypsy,
    Monk,
}
