/*
 * Links one ware to the economy selling it and the economy buying it, prices one unit from both
 * economies' sell rates, and carries out single-unit trades. Setup must run before GetTradeInfo or
 * TryTrade, because both read the ware and economies it stores. TryTrade checks tradability, the
 * buyer's money and the buyer's space, then moves one unit and the money, adjusts a price rate,
 * and reports through out flags which product lists changed.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class Tradeble : MonoBehaviour
{
    bool _isTradeble;
    public bool IsTradeble => _isTradeble;
    Ware Ware;

    Economy _sellEconomy;
    public Economy SellEconomy => _sellEconomy;

    Economy _buyEconomy;
    public Economy BuyEconomy => _buyEconomy;

    bool IsPlayer;

    public void Setup(Ware ware, Economy sellEconomy,Economy buyEconomy, bool isPlayer, bool isTradeble)
    {
        _isTradeble = isTradeble;
        Ware = ware;
        _sellEconomy = sellEconomy;
        _buyEconomy = buyEconomy;
        IsPlayer = isPlayer;
    }

    public TradeInfo GetTradeInfo()
    {
        return new(
            Ware.GetWareName(Ware.Type),
            Ware.GetWareArchetype(Ware.Type),
            GetFinalPrice(),
            Ware.MaxCapacity,
            IsPlayer,
            _isTradeble
            );
    }

    int GetFinalPrice()
    {
        // sellRate is looked up in the buying economy and buyRate in the selling economy; either
        // may be null when that economy has no rate for this ware type.
        SellRate sellRate = _buyEconomy.SellRates.Find(x => x.Type == Ware.Type);
        SellRate buyRate = _sellEconomy.SellRates.Find(x => x.Type == Ware.Type);
        // A missing rate counts as 1 for trade rate, price and lower bound, and as 1000 for the
        // upper bound. For example, with only one rate (price 10, trade 1.2, bounds 0.5 and 2):
        // rounded price 12, lower bound ceil(6)=6, upper bound ceil(24000)=24000, so the result is
        // 12.
        float tradeRate = (sellRate != null ? sellRate.TradeRate : 1) * (buyRate != null ? buyRate.TradeRate : 1);
        float currentPrice = (sellRate != null ? sellRate.CurrentPrice : 1) * (buyRate != null ? buyRate.CurrentPrice : 1);
        Vector2 bottomTopStandartRate = new Vector2(
            (sellRate != null ? sellRate.BottomStandartPriceRate : 1) * (buyRate != null ? buyRate.BottomStandartPriceRate : 1),
            (sellRate != null ? sellRate.TopStandartPriceRate : 1000) * (buyRate != null ? buyRate.TopStandartPriceRate : 1000));
        int finalPrice = Mathf.Clamp(
            Mathf.RoundToInt(currentPrice * tradeRate),
            Mathf.CeilToInt(currentPrice * tradeRate * bottomTopStandartRate.x),
            Mathf.CeilToInt(currentPrice * tradeRate * bottomTopStandartRate.y));
        return finalPrice;
    }

    /// <summary>
    /// isPlayer reports whether the selling economy belongs to the player. The two redraw flags are
    /// set only when a product slot is filled or emptied.
    /// </summary>
    public void TryTrade(out bool isRedrawSellObjects, out bool isRedrawBuyObjects, out bool isPlayer)
    {
        isRedrawSellObjects = false;
        isRedrawBuyObjects = false;
        isPlayer = _sellEconomy.IsPlayer;
        int finalPrice = GetFinalPrice();
        if (IsTradeble)
        {
            if (_buyEconomy.CurrentMoney >= finalPrice)
            {
                Ware trading = _buyEconomy.FindWareByTypeCapacity(Ware.Type);
                // The trade needs either a matching ware already held by the buyer or a free slot
                // in the buyer's products. Otherwise nothing changes.
                if (trading != null || _buyEconomy.HasEmptyInProducts())
                {
                    if (trading != null)
                    {
                        trading.ChangeCurrentCapacity(1);
                    }
                    else
                    {
                        // Only the first empty slot receives a new one-unit ware of this type.
                        for (int i = 0; i < _buyEconomy.Products.Length; i++)
                        {
                            if (_buyEconomy.Products[i] == null)
                            {
                                isRedrawBuyObjects = true;
                                _buyEconomy.Products[i] = Ware.GetWare(Ware.Type, 1);
                                break;
                            }
                        }
                    }

                    if (Ware != null)
                    {
                        Ware.ChangeCurrentCapacity(-1);
                        // When the seller's stack runs out, its slot is found by type with
                        // capacity 0 and cleared.
                        if (Ware.CurrentCapacity == 0)
                        {
                            int index = _sellEconomy.FindWareIndexByTypeCapacity(Ware.Type, 0);
                            _sellEconomy.Products[index] = null;
                            isRedrawSellObjects = true;
                        }
                    }

                    _sellEconomy.ChangeMoney(finalPrice);
                    _buyEconomy.ChangeMoney(-finalPrice);
                    // After a player's sale, the buyer's rate is updated with true. Otherwise the
                    // seller's rate is updated with false. ?. skips the update when the economy
                    // has no rate for this type.
                    if (IsPlayer)
                    {
                        _buyEconomy.SellRates.Find(x => x.Type == Ware.Type)?.UpdatePrice(true);
                    }
                    else
                    {
                        _sellEconomy.SellRates.Find(x => x.Type == Ware.Type)?.UpdatePrice(false);
                    }
                    // Requires a TextEffect component on this GameObject.
                    GetComponent<TextEffect>().Pop();
                    Debug.Log("Удачная сделка!");
                    Global.MusicBox.PlayAudio(AudioType.Trade, AudioSourceType.Sounds);
                }
                else
                {
                    Debug.Log("Сделка не вышла!");
                    Global.MusicBox.PlayAudio(AudioType.Error, AudioSourceType.Sounds);
                }
            }
            else
            {
                // The buyer cannot afford finalPrice, so only the error sound plays.
                Global.MusicBox.PlayAudio(AudioType.Error, AudioSourceType.Sounds);
            }
        }
        else
        {
            Global.MusicBox.PlayAudio(AudioType.Error, AudioSourceType.Sounds);
        }
    }
}
