/// <summary>
/// Two settlement layouts: Square as zero and Circle as one.
/// </summary>
public enum SettlementLayout
{
    Square, Circle
}
