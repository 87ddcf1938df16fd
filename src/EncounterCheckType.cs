public enum EncounterCheckType
{
    /// <summary>
    /// Continue is 0, the default for an unset EncounterCheckType, so unset fields read as
    /// Continue.
    /// </summary>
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
