/// <summary>
/// Fifteen encounter check kinds, including Up variants for four traits and Down variants for
/// three.
/// </summary>
public enum EncounterCheckType
{
    Continue,
    MoneyCheck,
    DefianceCheck,
    Birth,
    Heritage,
    Payload,
    EndOfCredit,
    ModerationCheckUp,
    DefianceCheckUp,
    KindnessCheckUp,
    CharismaCheckUp,
    ModerationCheckDown,
    KindnessCheckDown,
    CharismaCheckDown,
    AlwaysPositive,
}
