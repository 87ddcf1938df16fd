/// <summary>
/// Peasant is 0, so an unset MaleAvatar field reads as Peasant.
/// </summary>
public enum MaleAvatar
{
    Peasant,
    Gypsy,
    Monk,
}
