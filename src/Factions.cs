/// <summary>
/// Humans is 0, so an unset Factions field reads as Humans.
/// </summary>
public enum Factions
{
    Humans,
    Elves,
    Dwarfs,
    Orcs
}
