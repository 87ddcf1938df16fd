/// <summary>
/// Four game action kinds; Noone is first, so an unassigned field of this type holds it.
/// </summary>
public enum GameActionType
{
    Noone,
    Moving,
    EnteringSettlement,
    LeavingSettlement
}
