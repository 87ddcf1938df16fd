/// <summary>
/// Implicit values 0 to 3; inserting a member shifts every later value.
/// </summary>
public enum ReplacerType
{
    Body,
    Hair,
    Eyes,
    Clothes,
}
