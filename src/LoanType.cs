public enum LoanType
{
	/// <summary>
	/// Credit is 0 and Debt is 1; reordering swaps stored meanings.
	/// </summary>
	Credit,
	Debt
}
