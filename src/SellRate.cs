using UnityEngine;

/// <summary>
/// Price record for one product. The price starts at the ware's standard price, and UpdatePrice
/// moves it by TradeChange of that price, between the bottom and top rates of it.
/// </summary>
public class SellRate
{
    public ProductType Type { get; private set; }
    public float TradeRate { get; private set; }
    public float TradeChange { get; private set; }
    public float CurrentPrice { get; private set; }
    public float BottomStandartPriceRate { get; private set; }
    public float TopStandartPriceRate { get; private set; }

    public SellRate(ProductType type, float tradeRate, float tradeChange, float bottomStandartPriceRate, float topStandartPriceRate)
    {
        Type = type;
        CurrentPrice = Ware.GetWareStandartPrice(Type);
        TradeRate = tradeRate;
        TradeChange = tradeChange;
        BottomStandartPriceRate = bottomStandartPriceRate;
        TopStandartPriceRate = topStandartPriceRate;
    }

    public void UpdatePrice(bool isUp)
    {
        float standartPrice = Ware.GetWareStandartPrice(Type);
        CurrentPrice = Mathf.Clamp(CurrentPrice + (isUp ? TradeChange : -TradeChange) * standartPrice, BottomStandartPriceRate * standartPrice, TopStandartPriceRate * standartPrice);
    }
}
