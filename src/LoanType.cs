/// <summary>
/// Two loan kinds, Credit and Debt, with implicit values zero and one.
/// </summary>
public enum LoanType
{
	Credit,
	Debt
}
