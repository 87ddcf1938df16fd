/// <summary>
/// Four factions; Humans is first, so an unset Factions value reads as Humans.
/// </summary>
public enum Factions
{
    Humans,
    Elves,
    Dwarfs,
    Orcs
}
