/// <summary>
/// Four replacer kinds: Body, Hair, Eyes and Clothes, numbered from zero in that order.
/// </summary>
public enum ReplacerType
{
    Body,
    Hair,
    Eyes,
    Clothes,
}
