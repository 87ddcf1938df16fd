/// <summary>
/// Eleven tile kinds, numbered from Earth as zero to Port as ten.
/// </summary>
public enum TileType
{
    Earth,
    Water,
    Mountain,
    MountainPeak,
    Village,
    City,
    Trees,
    Road,
    Mine,
    Stronghold,
    Port,
}
