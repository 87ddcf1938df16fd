/// <summary>
/// A loan of the bank: Interest is in percent. A credit is paid every turn, a debt all at once on
/// the turn it falls due.
/// </summary>
public class Loan
{
    public LoanType LoanType { get; private set; }
    public int Amount { get; private set; }
    public int TimeDue { get; private set; }
    public int Interest { get; private set; }

    private int paid;

    public Loan(LoanType type, int amount, int timeDue, int interest)
    {
        LoanType = type;
        Amount = amount;
        TimeDue = timeDue;
        Interest = interest;
    }

    public int GetPayAmount()
    {
        return UnityEngine.Mathf.RoundToInt(Amount * (100 + Interest) / 100f);
    }

    /// <summary>
    /// What is left to pay shared over the turns left, so the last payment takes the remainder and
    /// the payments add up to GetPayAmount.
    /// </summary>
    public int GetCreditExpences()
    {
        return (GetPayAmount() - paid) / TimeDue;
    }

    /// <summary>
    /// Counts one turn down and returns what falls to be paid on it.
    /// </summary>
    public int PayTurn()
    {
        int payment = LoanType == LoanType.Credit ? GetCreditExpences() : 0;
        TimeDue--;

        if (LoanType == LoanType.Debt && TimeDue <= 0)
            payment = GetPayAmount();

        paid += payment;
        return payment;
    }
}
