/// <summary>
/// Weak lacks a trailing comma; appending a member needs one added.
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
