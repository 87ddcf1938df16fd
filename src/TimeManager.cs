/*
 * Each ProceedTime call passes Player.Expenses to ChangeMoney, spends one turn and then tells
 * OnProceedTime subscribers which action used it.
 */
using UnityEngine;

public class TimeManager : MonoBehaviour
{
    #region Actions

    public delegate void TimeDelegate(GameActionType gameAction);
    public event TimeDelegate OnProceedTime;

    #endregion

    private void Awake()
    {
        Global.TimeManager = this;
    }

    public void ProceedTime(GameActionType gameAction) {

        Player.PlayerEconomy.ChangeMoney(Player.Expenses);
        Player.TurnsLeft--;

        OnProceedTime?.Invoke(gameAction);
    }
}
