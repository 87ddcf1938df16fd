/*
 * Hands out loans to the player and settles them on each time proceed. Awake publishes the
 * instance in Global, and Start subscribes ProceedLoans to Global.TimeManager, which must already
 * be set by then.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands loans to the trader and collects their payments every turn through Player.PayAmount.
/// </summary>
public class BankManager : MonoBehaviour
{
    [SerializeField] private LoanType firstLoanType;
    [SerializeField] private int firstLoanAmount;
    [SerializeField] private int firstLoanTimeDue;
    [SerializeField] private int firstLoanInterest;

    private void Awake() => Global.BankManager = this;

    private void Start()
    {
        Global.TimeManager.OnProceedTime += ProceedLoans;
    }

    public void GetFirstLoan()
    {
        GetLoan(new Loan(firstLoanType, firstLoanAmount, firstLoanTimeDue, firstLoanInterest));
    }

    public void GetLoan(Loan loan)
    {
        Player.PlayerEconomy.ChangeMoney(loan.Amount);
        Player.Loans.Add(loan);
    }

    private void ProceedLoans(GameActionType type)
    {
        // The loop walks a copy because finished loans are removed from Player.Loans inside it;
        // PayTurn has already counted TimeDue down before the check below.
        foreach (Loan loan in new List<Loan>(Player.Loans))
        {
            int payment = loan.PayTurn();

            if (payment > 0)
                Player.PayAmount(payment);

            if (loan.TimeDue <= 0)
                Player.Loans.Remove(loan);
        }
    }
}
