/*
 * Keeps the current character's state in static fields shared across the game: money and goods in
 * PlayerEconomy, turns, heirs, wife, perks and the stat values derived from those perks.
 * CheckGameLoss tests the two loss conditions and passes control to LossCause, which returns to
 * the menu and picks an ending cutscene. Inheritate runs a succession in a fixed order: it copies
 * the heir's perks, recomputes stats, splits money and stacked goods by a percentage, adds
 * baggage, rolls new turns, and then clears the heirs and resets encounters. PayAmount settles a
 * debt from cash first and then by selling goods at their standard price.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Player
{
    public static string Name;
    public static string FamilyName;
    public static Vector2Int Position;
    public static Economy PlayerEconomy;
    /// <summary>
    /// Grows by 1 plus the heir count on each succession in Inheritate; nothing in this class
    /// lowers it.
    /// </summary>
    public static int Expenses;
    /// <summary>
    /// Set equal to TurnsMax by SetTurns; a value at or below zero only counts as a loss while
    /// Inheritors is empty.
    /// </summary>
    public static int TurnsLeft;
    public static int TurnsMax;
    public static List<Inheritor> Inheritors;
    public static List<FactionReputation> Reputations;
    public static Wife Wife;
    public static List<MerchantPerk> Perks;
    public static MaleAvatar Avatar;
    public static List<CharacterSkin> Skins;
    public static List<Loan> Loans;
    /// <summary>
    /// Derived from perk levels by InheritatePerks: positive for a good perk, negative for a bad
    /// one, and zero when no matching perk exists. Defiance is only ever reset to zero in this
    /// class.
    /// </summary>
    public static int Kindness;
    public static int Moderation;
    public static int Defiance;
    public static int MerchantSkills;
    public static int Charisma;
    public static int InventoryManager;
    public static int Longivity;

    /// <summary>
    /// Возвращает правду если поражение игроу.
    /// </summary>
    /// <returns>Правда если нет монет или наследников</returns>
    public static bool CheckGameLoss()
    {
        // Either negative money or used-up turns with no heir left ends the game; with 0 turns but
        // one heir, play goes on.
        if (PlayerEconomy.CurrentMoney < 0 || (TurnsLeft <= 0 && Inheritors.Count <= 0))
        {
            Global.GameOver = true;
            Debug.Log("Game lost!");

            // Passing false makes LossCause choose a bad ending from the same two conditions
            // tested above.
            LossCause(false);

            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Serves both outcomes. It always switches to the menu state and closes the UI tabs, then
    /// plays the good ending when isWon is true. Otherwise, negative money combined with no turns
    /// and no heirs gives the no-inheritors ending, other negative money gives the no-money ending,
    /// and no turns with no heirs gives the no-inheritors ending. If none of these hold, only the
    /// menu switch and UI closing happen.
    /// </summary>
    public static void LossCause(bool isWon)
    {
        Global.GameState = GameState.Menu; // Возвращаем в меню
        Global.GameUI.CloseViewTab();
        Global.TradeUI.CloseAllViewTabs();
        Global.TradeUI.CloseAllBuildingUI();

        if (isWon)
        {
            Global.MusicBox.PlayAudio(AudioType.GoodEndingTheme, AudioSourceType.Music);
            Global.CutsceneManager.StartCutscene(Global.CutsceneManager.GoodEndingCutscene);
        }
        else if(PlayerEconomy.CurrentMoney < 0)
        {
            if(TurnsLeft <= 0 && Inheritors.Count <= 0)
            {
                Global.MusicBox.PlayAudio(AudioType.BadEndingTheme, AudioSourceType.Music);
                Global.CutsceneManager.StartCutscene(Global.CutsceneManager.EndingNoInheritorsCutscene);
            }
            else
            {
                Global.MusicBox.PlayAudio(AudioType.BadEndingTheme, AudioSourceType.Music);
                Global.CutsceneManager.StartCutscene(Global.CutsceneManager.EndingNoMoneyCutscene);
            }
        }
        else if (TurnsLeft <= 0 && Inheritors.Count <= 0)
        {
            Global.MusicBox.PlayAudio(AudioType.BadEndingTheme, AudioSourceType.Music);
            Global.CutsceneManager.StartCutscene(Global.CutsceneManager.EndingNoInheritorsCutscene);
        }
    }

    /// <summary>
    /// Применить черты выбранного наследника
    /// </summary>
    /// <param name="perks">Черты выбранного наследника</param>
    public static void InheritatePerks(List<MerchantPerk> perks)
    {
        // Resetting first means any stat the new perk list does not cover drops to zero instead of
        // keeping the previous character's value.
        Kindness = 0;
        Moderation = 0;
        Defiance = 0;
        MerchantSkills = 0;
        Charisma = 0;
        InventoryManager = 0;
        Longivity = 0;

        // Each matching perk assigns its level rather than adding it, so when two perks touch the
        // same stat the later one in the list wins; GoodMerchant level 2 followed by BadMerchant
        // level 3 leaves MerchantSkills at -3. Perks with no case here, such as Kind or Moderate,
        // leave every stat unchanged.
        foreach (MerchantPerk perk in perks)
            if (perk.IsGoodPerk)
                switch((MerchantGoodPerk)perk.PerkIndex)
                {
                    case MerchantGoodPerk.GoodMerchant:

                        MerchantSkills = perk.PerkLevel;
                        break;

                    case MerchantGoodPerk.InventoryManager:

                        InventoryManager = perk.PerkLevel;
                        break;

                    case MerchantGoodPerk.Longlived:

                        Longivity = perk.PerkLevel;
                        break;

                    case MerchantGoodPerk.Charismatic:

                        Charisma = perk.PerkLevel;
                        break;
                }
            else
                switch ((MerchantBadPerk)perk.PerkIndex)
                {
                    case MerchantBadPerk.BadMerchant:

                        MerchantSkills = -perk.PerkLevel;
                        break;

                    case MerchantBadPerk.Shortlived:

                        Longivity = -perk.PerkLevel;
                        break;

                    case MerchantBadPerk.Ludo:

                        Moderation = -perk.PerkLevel;
                        break;

                    case MerchantBadPerk.Crooked:

                        Kindness = -perk.PerkLevel;
                        break;

                    case MerchantBadPerk.Ugly:

                        Charisma = -perk.PerkLevel;
                        break;
                }
    }

    /// <summary>
    /// Применить наследство
    /// </summary>
    /// <param name="heir">Выбранный наследник</param>
    /// <param name="heritagePercentage">Процент наследства</param>
    public static void Inheritate(Inheritor heir, int heritagePercentage)
    {
        // Copies the heir's list so later edits to Player.Perks do not change the heir's list; the
        // MerchantPerk objects themselves are shared between both lists.
        Perks = new List<MerchantPerk>(heir.Perks);
        // Must run before InheritateEconomy and SetTurns, because SetBaggage reads
        // InventoryManager and SetTurns reads Longivity.
        InheritatePerks(Perks); // Применяем навыки
        // Uses the heir count before Inheritors.Clear below; with three heirs, Expenses grows by
        // 4.
        Expenses += 1 + Inheritors.Count;
        // The wife reference is dropped here, and her ware slot is removed inside
        // InheritateEconomy.
        Wife = null;
        Name = heir.Name;

        InheritateEconomy(heritagePercentage); // Наследуем торговлю
        Skins = new List<CharacterSkin>(heir.Skins);
        // Converts by numeric value from the heir's ChildAvatar to a MaleAvatar.
        Avatar = (MaleAvatar)heir.Avatar;

        SetTurns();

        // Cleared only after the heir count has been used for Expenses above.
        Inheritors.Clear();

        Global.EncounterManager.ClearTimedEncounters();
        Global.EncounterManager.SetOuttimedEncounters();

        Global.UpdateWorld();
    }

    /// <summary>
    /// Fills up to 4 - InventoryManager empty slots with one-unit Baggage wares, clamped to 0
    /// through 4. InventoryManager 0 gives 4 baggage items, 1 gives 3, and 4 or more gives none.
    /// Whenever FindEmptyIndexInProducts returns -1 that item is skipped, so fewer may be added.
    /// </summary>
    public static void SetBaggage()
    {
        // Инвентарь
        int inventory = Mathf.Clamp(4 - InventoryManager, 0, 4);

        for(int i = 0; i < inventory; i++)
        {
            int index = PlayerEconomy.FindEmptyIndexInProducts(true);

            if (index != -1)
                PlayerEconomy.Products[index] = Ware.GetWare(ProductType.Baggage, 1);
        }
    }

    /// <summary>
    /// Handles the money and goods part of a succession, and the order of its steps matters. It
    /// removes the wife's ware, scales cash by the percentage, pulls out all stackable goods merged
    /// by type, and destroys Banknote, Goldpiece and Writ items. It then places baggage, and only
    /// after that puts the scaled stacks back into whatever empty slots remain.
    /// </summary>
    private static void InheritateEconomy(int heritagePercentage)
    {
        // Сохраняем все товары
        List<Ware> stackable = new List<Ware>();

        // Жена отдаёт душу
        int wifeSlot = PlayerEconomy.FindWareIndexByTypeCapacity(ProductType.Wife, 1);

        // When no Wife ware is found the succession still goes ahead; only the log line differs.
        if (wifeSlot != -1)
        {
            Debug.Log("И умерли они в один день");

            PlayerEconomy.Products[wifeSlot] = null;
        }
        else
            Debug.Log("Наследование без жены!!!");

        // For example, 1000 money at 60 percent becomes 600; dividing by 100f keeps the fraction
        // until rounding.
        PlayerEconomy.SetMoney(Mathf.RoundToInt((PlayerEconomy.CurrentMoney * heritagePercentage) / 100f));

        // A ware counts as stackable when MaxCapacity is above 1. Each such slot is emptied once
        // its units are added to the per-type total, so one type spread over three slots becomes a
        // single entry with the summed capacity. Non-stackable wares other than the three listed
        // types keep their slots.
        for (int i = 0; i < PlayerEconomy.Products.Length; i++)
            if (PlayerEconomy.Products[i] != null)
                if (PlayerEconomy.Products[i].MaxCapacity > 1)
                {
                    // Ищем стакаемый товар равный этому в коллекции
                    Ware find = stackable.Find(x => x.Type == PlayerEconomy.Products[i].Type);

                    // Если не нашли, то добавляем новый товар в коллекцию
                    if (find == null)
                        stackable.Add(Ware.GetWare(PlayerEconomy.Products[i].Type, PlayerEconomy.Products[i].CurrentCapacity));
                    // Иначе, суммируем текущую вместимость
                    else
                        find.SetCurrentCapacity(find.CurrentCapacity + PlayerEconomy.Products[i].CurrentCapacity);

                    // Обнуляем текущую единицу товара, чтобы не наследовать этот товар дважды (Баг записи в один слот)
                    PlayerEconomy.Products[i] = null;
                }
                else if(PlayerEconomy.Products[i].Type == ProductType.Banknote || PlayerEconomy.Products[i].Type == ProductType.Goldpiece || PlayerEconomy.Products[i].Type == ProductType.Writ)
                    // Если товар не передаётся по наследству, то уничтожаем его
                    PlayerEconomy.Products[i] = null;

        // Runs before the stacks are refilled, so baggage claims free slots first and the
        // inherited goods take what is left.
        SetBaggage();

        // Все стакаемые предметы делим по процентам
        foreach (Ware ware in stackable)
        {
            // Высчитываем количество
            int amount = Mathf.RoundToInt((ware.CurrentCapacity * heritagePercentage) / 100f);
            // amount is the rounded share; 250 merged units at 60 percent give 150, and a share
            // that rounds to zero skips the type.
            Debug.Log("Max wheat capacity: " + amount);
            // Если со склада ничего не досталось, то пропускаем этот товар
            if (amount <= 0)
                continue;
            
            // Успешно ли получен наследный товар
            bool complete = false;

            // Итерируем до полной выгрузки товара
            do
            {
                // Ставим false, если предыдущая итерация не прошла, например -- не нашлось места в инвентаре
                complete = false;

                // Получаем номер пустого слота
                int index = PlayerEconomy.FindEmptyIndexInProducts(false);

                // Ставим пустую единицу товара
                if (index != -1)
                {
                    // Выгружаем пустой товар
                    PlayerEconomy.Products[index] = Ware.GetWare(ware.Type, 0);

                    // Заполняем инвентарь
                    if (amount <= ware.MaxCapacity)
                    {
                        complete = true;
                        PlayerEconomy.Products[index].SetCurrentCapacity(amount);
                    }
                    else
                    {
                        // With 150 to place and MaxCapacity 100, this pass fills a slot with 100
                        // and leaves 50; the next pass fits the 50 and ends the loop.
                        PlayerEconomy.Products[index].SetCurrentCapacity(ware.MaxCapacity);
                        amount -= ware.MaxCapacity;
                    }
                }
                else
                {
                    // With no empty slot, the rest of this type is lost and the loop moves on to
                    // the next type.
                    Debug.Log("Нет места в инвентаре для товара!");
                    complete = true;
                }
            } while (!complete); // Итерация выполняется пока есть из чего наследовать
        }
    }

    /// <summary>
    /// Rolls a new lifespan. The default turn count is raised 10 percent per Longivity point (or
    /// lowered for negative values), then scaled by a random factor from 0.8 to 1.2 and rounded up.
    /// With 50 default turns and Longivity 2 the base is 60, giving about 48 to 72 turns; Longivity
    /// -1 gives a base of 45.
    /// </summary>
    public static void SetTurns()
    {
        // Стартовые ходы
        int defaultTurns = Global.PlayerManager.DefaultMaxTurns;

        // Ходы героя
        TurnsMax = Mathf.CeilToInt((defaultTurns + Longivity / 10f * defaultTurns) * UnityEngine.Random.Range(0.8f, 1.2f));

        TurnsLeft = TurnsMax; // Вычислить остаток ходов
    }

    /// <summary>
    /// Pays from cash when cash is enough; otherwise all cash goes first, and the rest is covered
    /// by selling goods one unit at a time at StandartPrice, slot by slot, until the debt reaches
    /// zero or below. Example: cash 30 against a debt of 100 leaves 70; a ware priced 25 with 2
    /// units covers 50 and its slot is emptied, leaving 20; a ware priced 10 then gives up 2 units
    /// and the method returns. Any excess from the last unit is not returned, and if goods run out
    /// the method ends with cash at zero.
    /// </summary>
    public static void PayAmount(int finalPay)
    {
        // Если денег хватает, списываем с наличности
        if (PlayerEconomy.CurrentMoney >= finalPay)
        {
            PlayerEconomy.ChangeMoney(-finalPay);
            return;
        }

        // Иначе, снимаем то что есть и ищем
        finalPay -= PlayerEconomy.CurrentMoney;
        PlayerEconomy.ChangeMoney(-PlayerEconomy.CurrentMoney);

        for (int i = 0; i < PlayerEconomy.Products.Length; i++)
        {
            Ware item = PlayerEconomy.Products[i];

            // Выбираем ресурс, учётываем цену товара
            if (item != null && item.StandartPrice > 0)
            {
                while (item.CurrentCapacity > 0)
                {
                    finalPay -= item.StandartPrice;
                    item.ChangeCurrentCapacity(-1);

                    if (finalPay <= 0)
                        return;
                }

                // Reached only when the whole stack was sold without covering the debt.
                PlayerEconomy.Products[i] = null;
            }
        }
    }
}
