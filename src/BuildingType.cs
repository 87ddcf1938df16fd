/// <summary>
/// House is 0, the default value for an unset BuildingType.
/// </summary>
public enum BuildingType
{
    House,
    Market,
    Bank,
    Barrack,
    Mansion,
    Pier
}
