/// <summary>
/// Three game states; Menu is zero, the value an unassigned GameState field holds.
/// </summary>
public enum GameState
{
    Menu,
    World,
    Settlement
}
