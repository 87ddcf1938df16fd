/// <summary>
/// The trailing comma is allowed; appending keeps existing numeric values stable.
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
