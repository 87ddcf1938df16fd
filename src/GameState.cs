/// <summary>
/// Members take implicit values 0 to 2, so reordering changes any stored numbers.
/// </summary>
public enum GameState
{
    Menu,
    World,
    Settlement
}
