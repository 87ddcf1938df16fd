public enum GameActionType
{
    /// <summary>
    /// First member, so it is the default value of an unset field.
    /// </summary>
    Noone,
    Moving,
    EnteringSettlement,
    LeavingSettlement
}
