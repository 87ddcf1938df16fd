/// <summary>
/// Despite the file name, this declares MerchantGoodPerk; values count from zero.
/// </summary>
public enum MerchantGoodPerk {
	GoodMerchant,
	InventoryManager,
	Longlived,
	Charismatic,
	Appraiser,
	Kind,
	Moderate,
	Gigolo,
	Fertile,
	BestInheritor,
	ReputationRaiser,
	GoodCreditor,
	Strong,
	Bargainer,
}
