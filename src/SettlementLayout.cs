public enum SettlementLayout
{
    /// <summary>
    /// Square is 0, the default for an unassigned SettlementLayout field.
    /// </summary>
    Square, Circle
}
