/// <summary>
/// Six building kinds; implicit values run from House as zero to Pier as five.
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
