/*
 * Holds one ware's trade details: name, archetype, computed price, capacity and the player and
 * tradeable flags. Values are set only through the constructor, so a Tradeble can hand out a
 * read-only copy.
 */
using UnityEngine;

public class TradeInfo
{
    public string Name { get; private set; }
    public string Archtype { get; private set; }
    public int FinalPrice { get; private set; }
    public int MaxCapacity { get; private set;}
    public bool IsPlayer { get; private set; }
    public bool IsTradeble { get; private set; }

    public TradeInfo(string name, string archtype, int finalPrice, int maxCapacity, bool isPlayer, bool isTradeble)
    {
        this.Name = name;
        this.Archtype = archtype;
        this.FinalPrice = finalPrice;
        this.MaxCapacity = maxCapacity;
        this.IsPlayer = isPlayer;
        this.IsTradeble = isTradeble;
    }
}
