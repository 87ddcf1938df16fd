/// <summary>
/// Nine bad merchant perks, implicitly numbered from zero for BadMerchant to eight for Weak.
/// </summary>
public enum MerchantBadPerk {
	BadMerchant,
	Shortlived,
	Ludo,
	Crooked,
	Ugly,
	Sterile,
	ReputationLoser,
	BadCreditor,
	Weak
}
