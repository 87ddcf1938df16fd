/*
 * Generates prospective wives and their demands, and tests and applies those demands against the
 * static Player state. The Wife constructor rolls a weighted level, perks through
 * GenerateGenetics, and a list of WifeRequirement entries through GenerateRequirement. Each
 * requirement stores its parameters in Amount1 to Amount3 in a layout set by its type.
 * CheckRequirement reads them to test the player, ExecuteRequirementsActions takes payment and
 * goods for the two consuming types, and TranslateRequirements turns them into display text.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// A single demand whose Amount fields depend on Type: money for HasMoney and Payload, turns for
/// Longlived, and a level for HasPerkLevel. Wareload holds a product type and a unit count, HasPerk
/// a perk index and a 1-for-good flag, and Reputated a faction, a threshold and a 1-for-at-least
/// flag. GenerateRequirement leaves StringAmount empty.
/// </summary>
public class WifeRequirement
{
    public WifeRequirementType Type { get; private set; }
    public int Amount1 { get; private set; }
    public int Amount2 { get; private set; }
    public int Amount3 { get; private set; }
    public string StringAmount { get; private set; }

    public WifeRequirement(WifeRequirementType type, int amount1, int amount2, int amount3, string stringAmount)
    {
        Type = type;
        Amount1 = amount1;
        Amount2 = amount2;
        Amount3 = amount3;
        StringAmount = stringAmount;
    }

    /// <summary>
    /// Picks one of the six listed types at random and returns null if the existing list already
    /// holds that type, so callers must skip null and get fewer requirements instead of duplicates.
    /// Bounds scale with wifeLevel, which the Wife constructor passes as 1 to 4.
    /// </summary>
    public static WifeRequirement GenerateRequirement(int wifeLevel, List<WifeRequirement> existedRequirements)
    {
        // Pools for HasPerk demands; only perks in these arrays can be requested.
        MerchantGoodPerk[] goodPerks = new MerchantGoodPerk[] { MerchantGoodPerk.InventoryManager, MerchantGoodPerk.Longlived,
            MerchantGoodPerk.Charismatic, MerchantGoodPerk.Moderate, MerchantGoodPerk.Kind, MerchantGoodPerk.Fertile, MerchantGoodPerk.Strong};

        MerchantBadPerk[] badPerks = new MerchantBadPerk[] { MerchantBadPerk.Shortlived, MerchantBadPerk.Crooked, MerchantBadPerk.Ludo};

        // Спика требований
        List<WifeRequirementType> possibles = new List<WifeRequirementType>()
        {
            WifeRequirementType.HasMoney, WifeRequirementType.Longlived, WifeRequirementType.Payload, WifeRequirementType.Wareload,
            WifeRequirementType.HasPerk, WifeRequirementType.HasPerkLevel
        };

        // Выбор наобум
        WifeRequirementType type = possibles[Global.RND.Next(0, possibles.Count)];

        // Повторяемость
        if (existedRequirements.Find(x => x.Type == type) == null)
            switch (type)
            {
                // Требования к состоянию
                case WifeRequirementType.HasMoney:

                    // Next excludes its upper bound, so level 2 gives 100 to 999 times 4, which is
                    // 400 to 3996.
                    int money = Global.RND.Next(100, 1000) * (wifeLevel * 2);
                    return new WifeRequirement(type, money, 0, 0, "");

                // Требования к вемени ходов
                case WifeRequirementType.Longlived:

                    // The range is a fraction of the default turns that grows by 0.2 per level;
                    // with 40 default turns and level 1 it is about 28 to 56, and Next then
                    // excludes the upper bound.
                    int min = Mathf.CeilToInt(Global.PlayerManager.DefaultMaxTurns * (0.5f + (wifeLevel * 0.2f))), max = Mathf.CeilToInt(Global.PlayerManager.DefaultMaxTurns * (1.2f + (wifeLevel * 0.2f)));

                    int turns = Global.RND.Next(min, max);

                    return new WifeRequirement(type, turns, 0, 0, "");

                // Требования к выплате
                case WifeRequirementType.Payload:

                    // Level 1 gives 50 to 999, and level 3 gives 150 to 2999.
                    int payload = Global.RND.Next(50 * wifeLevel, 500 * wifeLevel * 2);
                    return new WifeRequirement(type, payload, 0, 0, "");

                // Требования к товару
                case WifeRequirementType.Wareload:

                    List<ProductType> products = new List<ProductType>() { ProductType.Spice, ProductType.Jewelry, ProductType.Gems, ProductType.Weapon };

                    // Because the upper bound is capped at 5 and excluded, level 1 gives exactly 1
                    // unit, level 2 gives 2 or 3, level 3 gives 3 or 4, and level 4 gives 4.
                    int amount = Global.RND.Next(wifeLevel, Mathf.Min(5, wifeLevel * 2));
                    // Amount1 holds the product type as an int and Amount2 the unit count, the
                    // same order CheckRequirement and ExecuteRequirementsActions read them in.
                    int product = (int)products[Global.RND.Next(0, products.Count)];

                    return new WifeRequirement(type, product, amount, 0, "");

                // Требования к наличию черты
                case WifeRequirementType.HasPerk:

                    // good is 1 for the good pool and 0 for the bad one; it goes into Amount2 and
                    // is later compared with IsGoodPerk.
                    int good = Global.RND.Next(0, 2);
                    int index = good == 1 ? (int)goodPerks[Global.RND.Next(0, goodPerks.Length)] : (int)badPerks[Global.RND.Next(0, badPerks.Length)];
                    return new WifeRequirement(type, index, good, 0, "");
                
                // Требования к наличию уровня черты
                case WifeRequirementType.HasPerkLevel:

                    // The demanded level is 1, 2 or 3, independent of wifeLevel.
                    int level = Global.RND.Next(1, 4);
                    return new WifeRequirement(type, level, 0, 0, "");

                // Требования к репутации
                case WifeRequirementType.Reputated:

                    Array factions = Enum.GetValues (typeof(Factions));
                    Factions faction = (Factions)factions.GetValue(Global.RND.Next(factions.Length));
                    // The threshold runs from -15 to 14 times the level. atLeast 1 means
                    // reputation must be at or above it and 0 means at or below, as
                    // CheckRequirement reads Amount3.
                    int reputation = Global.RND.Next(-15, 15) * wifeLevel;
                    int atLeast = Global.RND.Next(0, 2);
                    
                    return new WifeRequirement(type, (int)faction, reputation, atLeast, "");
            }

        // Reached when the drawn type is already in the list.
        return null;
    }
}

public class Wife
{
    public string Name { get; private set; }
    public FemaleAvatar Avatar { get; private set; }
    public List<MerchantPerk> Perks { get; private set; }
    public List<WifeRequirement> WifeRequirements { get; private set; }
    /// <summary>
    /// From 1 to 4, set by the weighted roll in the constructor; it drives the perk count, the
    /// requirement count and the requirement bounds.
    /// </summary>
    public int WifeLevel { get; private set; }
    public int PoseIndex { get; private set; }
    public List<CharacterSkin> Skins { get; private set; }

    public Wife()
    {
        Name = Global.GenerateFemaleName();

        Array avatars = Enum.GetValues(typeof(FemaleAvatar));
        Avatar = (FemaleAvatar)avatars.GetValue(Global.RND.Next(avatars.Length));

        // Seven of the thirteen entries are 1, three are 2, two are 3 and one is 4, so level 1 is
        // by far the most common.
        List<int> chances = new List<int>() { 1, 1, 1, 1, 1, 1, 1, 2, 2, 2, 3, 3, 4 };
        WifeLevel = chances[Global.RND.Next(0, chances.Count)];

        // Level 1 yields 0 to 3 perks and level 4 yields 2 to 6; GenerateGenetics may return fewer
        // if it keeps drawing clashing perks.
        int perksCount = Global.RND.Next(Mathf.FloorToInt(WifeLevel / 2f), 3 + WifeLevel);
        Perks = GenerateGenetics(perksCount, WifeLevel, false);

        // Генерация влечений
        int count = Global.RND.Next(Mathf.FloorToInt(WifeLevel / 3f), (WifeLevel + 1));
        WifeRequirements = new List<WifeRequirement>();

        // The number of tries runs from floor(level / 3) to level, so level 1 gives 0 or 1 and
        // level 3 gives 1 to 3. Duplicate types come back null and are skipped, so the final list
        // can be shorter.
        for (int i = 0; i < count; i++)
        {
            WifeRequirement req = WifeRequirement.GenerateRequirement(WifeLevel, WifeRequirements);

            if (req != null)
                WifeRequirements.Add(req);
        }

        PoseIndex = 1;

        Skins = new List<CharacterSkin>()
        {
            Global.GetSkin(ReplacerType.Body),
            Global.GetSkin(ReplacerType.Hair),
            Global.GetSkin(ReplacerType.Eyes),
            Global.GetSkin(ReplacerType.Clothes)
        };
    }

    /// <summary>
    /// Maps the level to a rarity label; any value outside 1 to 4 falls back to the level-1 label.
    /// </summary>
    public string GetRarityText()
    {
        switch(WifeLevel)
        {
            case 1:
                return "Простая";

            case 2:
                return "Обученная";

            case 3:
                return "Благородная";

            case 4:
                return "Высокородная";

            default:
                return "Простая";
        }
    }

    /// <summary>
    /// Начать выполнение всех запросов жены
    /// </summary>
    public void ExecuteRequirementsActions()
    {
        // Only Payload and Wareload take anything from the player; the other types are conditions
        // only. Nothing here checks that money or wares are sufficient, while CheckRequirement
        // tests the same conditions without changing state.
        foreach(WifeRequirement w in WifeRequirements)
        {
            switch(w.Type)
            {
                case WifeRequirementType.Payload:

                    Player.PlayerEconomy.ChangeMoney(-w.Amount1);
                    break;

                case WifeRequirementType.Wareload:

                    int amount = w.Amount2;

                    // Walks the slots in order, taking units of the requested type until amount
                    // reaches zero; with 5 needed and stacks of 2 and 4, the first slot is emptied
                    // and the second keeps 1.
                    for(int i = 0; i < Player.PlayerEconomy.Products.Length && amount > 0; i++)
                    {
                        Ware ware = Player.PlayerEconomy.Products[i];

                        if(ware != null && (int)ware.Type == w.Amount1)
                        {
                            if (ware.CurrentCapacity >= amount)
                            {
                                ware.ChangeCurrentCapacity(-amount);
                                amount = 0;

                                // A stack taken down to exactly zero is cleared, so no empty ware
                                // stays in the slot.
                                if (ware.CurrentCapacity == 0)
                                    Player.PlayerEconomy.Products[i] = null;
                            }
                            else
                            {
                                amount -= ware.CurrentCapacity;
                                Player.PlayerEconomy.Products[i] = null;
                            }
                        }
                    }

                    break;
            }
        }
    }

    // Проверка требований 
    public bool CheckRequirement(WifeRequirement requirement)
    {
        // HasMoney and Payload share the test that cash covers Amount1, and Longlived compares
        // against TurnsMax rather than TurnsLeft. Any type without a case returns false.
        switch (requirement.Type)
        {
            // Требования к состоянию
            case WifeRequirementType.HasMoney:
            case WifeRequirementType.Payload:

                if (Player.PlayerEconomy.CurrentMoney < requirement.Amount1)
                    return false;
                else
                    return true;

            // Требования к вемени ходов
            case WifeRequirementType.Longlived:

                if (Player.TurnsMax < requirement.Amount1)
                    return false;
                else
                    return true;

            // Требования к репутации
            case WifeRequirementType.Reputated:
                
                // Looks up the stored reputation for the faction in Amount1; if Player.Reputations
                // has no entry for it, the requirement fails.
                FactionReputation rep = Player.Reputations.Find(x => (int)x.Faction == requirement.Amount1);
                if (rep != null)
                    return requirement.Amount3 == 1 ? rep.Amount >= requirement.Amount2 : rep.Amount <= requirement.Amount2;
                else
                {
                    Debug.Log("ДА НЕ МОЖЕТ ТАКОГО БЫТЬ");
                    return false;
                }
                
            // Требования к товару
            case WifeRequirementType.Wareload:

                // Sums matching stacks until the needed count is covered; needing 5 with stacks of
                // 2 and 4, the first lowers the need to 3 and the second then satisfies it.
                int amount = requirement.Amount2;

                for (int i = 0; i < Player.PlayerEconomy.Products.Length; i++)
                {
                    Ware ware = Player.PlayerEconomy.Products[i];

                    if (ware != null && (int)ware.Type == requirement.Amount1)
                    {
                        if (ware.CurrentCapacity >= amount)
                            return true;
                        else
                            amount -= ware.CurrentCapacity;
                    }
                }

                return false;

            // Требования к наличию черты
            case WifeRequirementType.HasPerk:

                for (int i = 0; i < Player.Perks.Count; i++)
                {
                    MerchantPerk perk = Player.Perks[i];

                    // Checks both the good flag stored in Amount2 and the index, because the index
                    // alone does not say which enum it belongs to.
                    if (perk.IsGoodPerk == (requirement.Amount2 == 1) && perk.PerkIndex == requirement.Amount1)
                        return true;
                }

                return false;

            // Требования к наличию уровня черты
            case WifeRequirementType.HasPerkLevel:

                // Passes as soon as any single perk, good or bad, reaches the level.
                for (int i = 0; i < Player.Perks.Count; i++)
                    if (Player.Perks[i].PerkLevel >= requirement.Amount1)
                        return true;

                return false;
        }

        return false;
    }

    /// <summary>
    /// Генерация черт
    /// </summary>
    /// <param name="perksAmount">Количество черт</param>
    /// <param name="allRevealed">Открыты ли все черты</param>
    /// <param name="wifeLevel">Уровень наследника</param>
    public static List<MerchantPerk> GenerateGenetics(int perksAmount, int wifeLevel, bool allRevealed)
    {
        // Builds up to perksAmount perks. For each slot it draws good or bad at 50/50, a level,
        // and a perk from the matching pool, retrying while the pick repeats an existing perk of
        // the same kind or equals an existing perk's OppositePerk. After 100 rejected draws that
        // slot is skipped, so the result can be shorter than requested.
        MerchantGoodPerk[] goodPerks = new MerchantGoodPerk[] { MerchantGoodPerk.InventoryManager, MerchantGoodPerk.Longlived,
            MerchantGoodPerk.Charismatic, MerchantGoodPerk.Moderate, MerchantGoodPerk.Kind, MerchantGoodPerk.Fertile, MerchantGoodPerk.Strong};

        MerchantBadPerk[] badPerks = new MerchantBadPerk[] { MerchantBadPerk.Shortlived, MerchantBadPerk.Crooked, MerchantBadPerk.Ludo};

        List<MerchantPerk> perks = new List<MerchantPerk>();

        for (int i = 0; i < perksAmount; i++)
        {
            // Защита от вечного цикла
            int loopProtect = 0; 
            // Параметры для цикла
            bool unique = false;
            int currentPerk = 0;
            bool isGoodPerk;
            int currentLevel;

            do
            {
                unique = true;

                // Выбираем тип 50/50
                isGoodPerk = Global.RND.Next(0, 2) == 1;
                // Next excludes its upper bound, so level 1 gives perk levels 1 or 2 and level 4
                // gives 1 to 5.
                currentLevel = Global.RND.Next(1, wifeLevel + 2);

                if (isGoodPerk)
                {
                    MerchantGoodPerk perk = goodPerks[Global.RND.Next(0, goodPerks.Length)];

                    if (perks.Find(x => (x.IsGoodPerk && x.PerkIndex == (int)perk) || (x.OppositePerk == (int)perk)) != null)
                    {
                        unique = false;
                        loopProtect++;
                    }
                    else
                        currentPerk = (int)perk;
                }
                else
                {
                    MerchantBadPerk perk = badPerks[Global.RND.Next(0, badPerks.Length)];

                    if (perks.Find(x => (!x.IsGoodPerk && x.PerkIndex == (int)perk) || (x.OppositePerk == (int)perk)) != null)
                    {
                        unique = false;
                        loopProtect++;
                    }
                    else
                        currentPerk = (int)perk;
                }

            } while (unique == false && loopProtect < 100);

            // Цикл завершился успешно
            if (loopProtect < 100)
            {
                // Устанавливаем скрыта ли черта
                bool isHidden = allRevealed ? false : Global.RND.Next(0, 10) == 0;

                // isGoodPerk, currentPerk and currentLevel come from the last accepted draw.
                // Unless allRevealed is true, each perk is hidden with a 1 in 10 chance.
                perks.Add(new MerchantPerk(isGoodPerk, currentPerk, isHidden, currentLevel));
            }
        }

        return perks;
    }

    /// <summary>
    /// Builds the display text for requirement i, which must be a valid index into
    /// WifeRequirements; a type without a case yields an empty string.
    /// </summary>
    public string TranslateRequirements(int i)
    {
        string finalText = "";

        switch (WifeRequirements[i].Type)
        {
            // Требования к состоянию
            case WifeRequirementType.HasMoney:
                finalText += "Должен иметь состояние не меньше " + Global.MoneyText(WifeRequirements[i].Amount1);
                break;

            // Требования к вемени ходов
            case WifeRequirementType.Longlived:
                finalText += "Обязан иметь максимальный возраст не ниже " + WifeRequirements[i].Amount1 + " ходов";
                break;

            // Требования к репутации
            case WifeRequirementType.Reputated:
                // Amount3 equal to 1 picks the word for above, matching the at-least test in
                // CheckRequirement, where the threshold itself also passes.
                finalText += "Должен иметь репутацию c " + FactionsNameRepped((Factions)WifeRequirements[i].Amount1) + (WifeRequirements[i].Amount3 == 1 ? " выше " : " ниже ") + WifeRequirements[i].Amount2;
                break;

            // Требования к выплате
            case WifeRequirementType.Payload:
                finalText += "Должен заплатить семье невесты " + Global.MoneyText(WifeRequirements[i].Amount1);
                break;

            // Требования к товару
            case WifeRequirementType.Wareload:

                finalText += "Нужен оброк в виде " + WifeRequirements[i].Amount2 + " единиц товара " + Ware.GetWareName((ProductType)WifeRequirements[i].Amount1);
                break;

            // Требования к наличию черты
            case WifeRequirementType.HasPerk:

                // Builds a temporary visible level-0 perk only to reuse TranslatePerk for the
                // name; Amount2 equal to 1 means the good enum.
                MerchantPerk mPerk = new MerchantPerk(WifeRequirements[i].Amount2 == 1, WifeRequirements[i].Amount1, false, 0);

                finalText += "Обязан обладать чертой " + mPerk.TranslatePerk(false);
                break;

            // Требования к наличию уровня черты
            case WifeRequirementType.HasPerkLevel:
                finalText += "Должен иметь черту не ниже " + WifeRequirements[i].Amount1 + " уровня";
                break;
        }

        return finalText;
    }

    /// <summary>
    /// Returns the faction name in the grammatical form the reputation sentence needs; any other
    /// faction falls back to the humans form.
    /// </summary>
    private string FactionsNameRepped(Factions faction)
    {
        switch(faction)
        {
            case Factions.Humans:
                return "людьми";

            case Factions.Elves:
                return "эльфами";

            case Factions.Dwarfs:
                return "дварфами";

            case Factions.Orcs:
                return "орками";

            default:
                return "людьми";
        }
    }

    #region Cloning

    /// <summary>
    /// MemberwiseClone is shallow, so the copy shares the Perks, WifeRequirements and Skins lists
    /// with the original.
    /// </summary>
    public object Clone()
    {
        return this.MemberwiseClone();
    }

    #endregion
}
