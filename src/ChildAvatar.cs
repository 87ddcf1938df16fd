/// <summary>
/// Member names match FemaleAvatar and MaleAvatar, but values are separate types.
/// </summary>
public enum ChildAvatar
{
    Peasant,
    Gypsy,
    Monk,
}
