/*
 * Checks single rules by calling the game's managers and objects directly instead of playing
 * through the map. Most facts start from NewTrader, a scene with a set-up trader and no game, so
 * no encounter is queued before the fact's own. PlayEncounter then queues an encounter, passes one
 * turn so it opens, plays and closes it, and returns its text. Player state is not reset between
 * steps within a fact, so each step starts from what the previous one left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that the game rests on: prices, the mansion city, loan payments, encounter checks and
/// effects, and the endings.
/// </summary>
public class RulesTests
{
    [Fact]
    public void TradeMovesThePriceByItsChangeWithinItsBounds()
    {
        // The expected prices 8, 5 and 20 are 0.8, 0.5 and 2 times 10. They fit a 20% fall per
        // step, with repeated falls stopping at the 0.5 bound and repeated rises at the 2 bound.
        SellRate rate = new SellRate(ProductType.Meat, 1f, 0.2f, 0.5f, 2f);

        rate.UpdatePrice(false);
        Assert.Equal(8f, rate.CurrentPrice, 3);
        for (int i = 0; i < 5; i++)
            rate.UpdatePrice(false);
        Assert.Equal(5f, rate.CurrentPrice, 3);

        for (int i = 0; i < 10; i++)
            rate.UpdatePrice(true);
        Assert.Equal(20f, rate.CurrentPrice, 3);
    }

    [Fact]
    public void OneCityOfTheWorldSellsTheMansionAndEverySettlementKeepsItsCentre()
    {
        // Seed 2 gives a world with exactly one mansion city, and each settlement's ID sits on its
        // centre cell of the object grid.
        Play.NewGame(seed: 2);

        Settlement mansionCity = Global.Settlements.Single(x => x.HasMansion);
        Assert.Equal(TileType.City, mansionCity.Type);
        Assert.All(Global.Settlements, x => Assert.Equal(x.ID, Global.AddObjectGrid[x.Position.x, x.Position.y].SettlementID));

        Play.EnterFirst(x => x.Type == TileType.City && !x.HasMansion);
        Transform map = Host.SceneObjects.First(x => x.name == "Карта города").transform;
        // A city without the mansion shows four active buildings, with the barrack last.
        Assert.Equal(new[] { "Market", "Quarter", "Bank", "Barrack" }, Host.SceneObjects.Where(x => x.transform.parent == map && x.activeSelf).Select(x => x.tag));
    }

    [Fact]
    public void LoansArePaidEachTurnCashFirstThenGoods()
    {
        NewTrader();
        Player.PlayerEconomy.SetMoney(0);
        Player.PlayerEconomy.AddProduct(ProductType.Armor, 1);
        Loan credit = new Loan(LoanType.Credit, 100, 3, 10);
        Loan debt = new Loan(LoanType.Debt, 100, 2, 50);
        Global.BankManager.GetLoan(credit);
        Global.BankManager.GetLoan(debt);
        // Taking both loans adds 200 coins, and the credit's expenses are 36 a turn.
        Assert.Equal(200, Player.PlayerEconomy.CurrentMoney);
        Assert.Equal(36, credit.GetCreditExpences());

        Global.TimeManager.ProceedTime(GameActionType.Moving);
        // The first turn pays only the credit's 36, taking 200 to 164, and counts the debt down to
        // one turn.
        Assert.Equal(164, Player.PlayerEconomy.CurrentMoney);
        Assert.Equal(1, debt.TimeDue);

        Global.TimeManager.ProceedTime(GameActionType.Moving);
        // On the second turn the payments take all the cash and then the armor in slot 0. The debt
        // is settled, and only the credit remains.
        Assert.Equal(0, Player.PlayerEconomy.CurrentMoney);
        Assert.Equal(0, Player.PlayerEconomy.Products[0].CurrentCapacity);
        Assert.Equal(new[] { credit }, Player.Loans);

        Global.TimeManager.ProceedTime(GameActionType.Moving);
        // The third turn takes the credit's payment from the goods in slot 1, and the credit ends.
        Assert.Equal(0, Player.PlayerEconomy.Products[1].CurrentCapacity);
        Assert.Empty(Player.Loans);
    }

    [Fact]
    public void EncounterChecksDecideTheOutcome()
    {
        NewTrader();
        // Each case sets the player's state and names the expected outcome. A money check passes
        // at exactly the amount. An Up check passes when the trait reaches the amount, and a Down
        // check when it is at or below it. A pending loan makes EndOfCredit negative.
        var cases = new (EncounterCheckType check, int amount, Action setup, bool positive)[]
        {
            (EncounterCheckType.Continue, 0, () => { }, true),
            (EncounterCheckType.AlwaysPositive, 0, () => { }, true),
            (EncounterCheckType.MoneyCheck, 100, () => Player.PlayerEconomy.SetMoney(100), true),
            (EncounterCheckType.MoneyCheck, 100, () => Player.PlayerEconomy.SetMoney(99), false),
            (EncounterCheckType.Payload, 50, () => Player.PlayerEconomy.SetMoney(40), false),
            (EncounterCheckType.DefianceCheck, 0, () => Player.Defiance = 5, true),
            (EncounterCheckType.DefianceCheck, 0, () => Player.Defiance = -5, false),
            (EncounterCheckType.DefianceCheckUp, 1, () => Player.Defiance = 1, true),
            (EncounterCheckType.DefianceCheckUp, 1, () => Player.Defiance = 0, false),
            (EncounterCheckType.ModerationCheckUp, 1, () => Player.Moderation = 0, false),
            (EncounterCheckType.KindnessCheckUp, 1, () => Player.Kindness = 2, true),
            (EncounterCheckType.CharismaCheckUp, 1, () => Player.Charisma = 0, false),
            (EncounterCheckType.ModerationCheckDown, -1, () => Player.Moderation = -1, true),
            (EncounterCheckType.KindnessCheckDown, -1, () => Player.Kindness = 0, false),
            (EncounterCheckType.CharismaCheckDown, -1, () => Player.Charisma = -2, true),
            (EncounterCheckType.Birth, 0, () => Player.Wife = null, false),
            (EncounterCheckType.Heritage, 0, () => Player.Inheritors.Clear(), false),
            (EncounterCheckType.EndOfCredit, 0, () => Player.Loans.Clear(), true),
            (EncounterCheckType.EndOfCredit, 0, () => Player.Loans.Add(new Loan(LoanType.Debt, 10, 50, 10)), false),
        };

        foreach (var item in cases)
        {
            item.setup();
            string text = PlayEncounter(new Encounter { CheckType = item.check, Amount = item.amount, PositiveText = "да", NegativeText = "нет" });
            // The message names the check and amount of a failing case. Setups are not undone, so
            // later cases see the state left by earlier ones.
            Assert.True((item.positive ? "да" : "нет") == text, item.check + " " + item.amount);
        }

        Player.PlayerEconomy.SetMoney(60);
        // A payload that can be paid takes its amount: 60 - 50 = 10.
        PlayEncounter(new Encounter { CheckType = EncounterCheckType.Payload, Amount = 50 });
        Assert.Equal(10, Player.PlayerEconomy.CurrentMoney);
    }

    [Fact]
    public void EncounterEffectsChangeMoneyAndGoods()
    {
        NewTrader();
        // Every effect is applied as the positive outcome, with gems as the ware.
        Encounter Effect(EncounterEffectType effect, int amount) => new Encounter { PositiveEffect = effect, Amount = amount, Ware = ProductType.Gems };

        Player.PlayerEconomy.SetMoney(100);
        PlayEncounter(Effect(EncounterEffectType.Noone, 0));
        PlayEncounter(Effect(EncounterEffectType.Continue, 0));
        PlayEncounter(Effect(EncounterEffectType.GameoverNoMoney, 0));
        // The first two effects leave the money alone, and GameoverNoMoney with 100 coins ends
        // nothing.
        Assert.Equal(100, Player.PlayerEconomy.CurrentMoney);
        Assert.False(Global.GameOver);

        PlayEncounter(Effect(EncounterEffectType.PayPercentMoney, 30));
        Assert.Equal(70, Player.PlayerEconomy.CurrentMoney);
        PlayEncounter(Effect(EncounterEffectType.LoseHalf, 0));
        Assert.Equal(35, Player.PlayerEconomy.CurrentMoney);
        PlayEncounter(Effect(EncounterEffectType.GetRandomMoney, 10));
        // 100 - 30% = 70, half of 70 is 35, and a random gain of 1 to 10 then gives 36 to 45.
        Assert.InRange(Player.PlayerEconomy.CurrentMoney, 36, 45);
        PlayEncounter(Effect(EncounterEffectType.GetWare, 3));
        Assert.Contains(Player.PlayerEconomy.Products, x => x != null && x.Type == ProductType.Gems && x.CurrentCapacity == 3);

        Player.PlayerEconomy.SetMoney(-1);
        // With -1 coins, the same effect ends the game and shows the ruin cutscene.
        PlayEncounter(Effect(EncounterEffectType.GameoverNoMoney, 0));
        Assert.True(Global.GameOver);
        Assert.True(Play.Shown("Катсцена: Разорение"));
    }

    [Fact]
    public void EachEndingStartsOnceAndAWinIsNotTakenForALoss()
    {
        NewTrader();
        Player.TurnsLeft = 0;
        Player.PlayerEconomy.SetMoney(-1);
        Host.TakePlayed();

        // With no turns and negative money together, the end-of-line ending is shown rather than
        // ruin, and the defeat theme plays once.
        Assert.True(Player.CheckGameLoss());
        Assert.Equal(new[] { "Музыка: Тема поражения" }, Host.TakePlayed());
        Assert.True(Play.Shown("Катсцена: Конец рода"));

        Player.PlayerEconomy.SetMoney(1);
        // LossCause(true) with money back at 1 counts as a win. The victory theme plays, and the
        // victory cutscene replaces the end-of-line one.
        Player.LossCause(true);
        Assert.Equal(new[] { "Музыка: Тема победы" }, Host.TakePlayed());
        Assert.True(Play.Shown("Катсцена: Победа"));
        Assert.False(Play.Shown("Катсцена: Конец рода"));
    }

    /// <summary>
    /// A scene with a new trader and no game started: no encounter is queued.
    /// </summary>
    static void NewTrader()
    {
        Commands.Start();
        Global.PlayerManager.SetupPlayerVariables();
    }

    /// <summary>
    /// Queues the encounter, passes a turn so that it opens, plays it and closes it; returns the
    /// outcome's text.
    /// </summary>
    static string PlayEncounter(Encounter encounter)
    {
        Global.EncounterManager.AddEncounter(encounter, 0, false, false);
        Global.TimeManager.ProceedTime(GameActionType.Moving);
        Global.EncounterManager.PlayEncounter();
        // Play.Text finds only active objects, so the outcome text is read while the encounter is
        // still open.
        string text = Play.Text("Текст события");
        Global.EncounterManager.CloseEncounter();
        return text;
    }
}
