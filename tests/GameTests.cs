/*
 * Plays the game end to end through the scene. Each fact starts a new game through Play with seed
 * 1, a fast start unless told otherwise, and drives it with the player's command lines: pointer
 * placement, clicks, keys, scrolls, waits and button presses. It then reads state back from Global
 * and Player and from the names, texts and active flags of Host.SceneObjects. Sounds and music
 * appear in the command output as lines beginning with "♪", which facts search to confirm that a
 * clip played. All facts share static game state, so the assembly turns off parallel tests and
 * each fact begins with its own start.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// What the player does in the game, played through the scene with the player's commands.
/// </summary>
public class GameTests
{
    [Fact]
    public void NewGamePutsTheWagonOnASettlementWithTheFirstLoan()
    {
        string output = Play.NewGame();

        Assert.Contains("Этап загрузки: Генерация", output);
        Assert.Contains("♪ Музыка: Тема мира", output);
        Assert.Contains(Global.Settlements, x => x.Position == Player.Position);
        // The wagon must stand exactly on the world tile object of the player's cell, not merely
        // near it.
        Assert.Equal(Global.WorldInstanceGrid[Player.Position.x, Player.Position.y].transform.position, Host.SceneObjects.First(x => x.name == "Повозка").transform.position);
        Assert.Equal(Player.Name, Play.Text("Имя"));
        Assert.Equal("60 / 60", Play.Text("Ходы"));
        Assert.Equal(Global.MoneyText(800), Play.Text("Деньги"));
        Assert.Equal("0 монет / ход", Play.Text("Расходы"));
        // Each loan line ends with a newline, so the bank fact can split this text and find a
        // newly taken loan as the second entry.
        Assert.Equal("Кредит: платить по 12 монет в течение 30 ходов\n", Play.Text("Кредиты"));
    }

    [Fact]
    public void TheOpeningCutsceneLeadsToTheWorldWithItsFirstEncounters()
    {
        // A slow start plays the click and wagon-creak sounds and slides the menu, whose x grows
        // within 0.1 s. It then shows the intro cutscene with its theme and hides the menu.
        string output = Play.NewGame(fastStart: false);
        Assert.Contains("♪ Звуки: Щелчок", output);
        Assert.Contains("♪ Звуки 2: Скрип повозки", output);

        float x = Host.SceneObjects.First(x => x.name == "Меню").transform.position.x;
        Play.Run("wait 0.1");
        Assert.True(Host.SceneObjects.First(x => x.name == "Меню").transform.position.x > x);
        output = Play.Until(() => Play.Shown("Катсцена: Вступление"));
        Assert.Contains("♪ Музыка: Тема вступления", output);
        Assert.False(Play.Shown("Меню"));

        // Starting from the cutscene leads to the world map, where the first trip is expected to
        // meet the bandits with two turns spent.
        Play.Run("press MapStarterTweak.StartGame");
        Play.Until(() => Global.GameState == GameState.World);
        // Reachable with 3 keeps only paths of more than three tiles, that is at least three
        // moves, so the trip is long enough for the encounter to open before arrival.
        Settlement target = Play.Reachable(x => true, 3);
        Host.Pointer = Play.SettlementObject(target);
        // The short wait lets a frame see the pointer over the settlement before the click.
        // Pointing at nothing afterwards keeps later frames from hovering it.
        Play.Run("wait 0.02", "click", "point none");
        Play.Until(() => Play.Shown("Событие"));
        Assert.Equal("Разбойники", Play.Text("Название события"));
        Assert.Equal(58, Player.TurnsLeft);
    }

    [Fact]
    public void ExitEndsTheProgram()
    {
        // Only the quit request on Host is checked, so a bare scene start without a game is
        // enough.
        Commands.Start();
        Play.Run("press MenuManager.ExitGame");

        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void HoveringAndClickingASettlementTravelsToItTileByTile()
    {
        Play.NewGame();
        // Negative expenses are charged each turn, which lets the route cost and the money after
        // one move be predicted.
        Player.Expenses = -3;
        Settlement target = Play.Reachable(x => true);
        List<Vector2Int> path = new Pathfinder(Global.PathfinderGrid).FindPath(Player.Position, target.Position);

        Host.Pointer = Play.SettlementObject(target);
        Play.Run("wait 0.02");
        Assert.Equal(target.Name, Play.Text("Поселение"));
        Assert.Equal(Settlement.GetArchtype(target.Type), Play.Text("Тип поселения"));
        // The path list includes the starting tile, so a five-tile path is four moves. It shows
        // "Путь: 4 ходов" and travel costs of 4 × -3 = -12.
        Assert.Equal("Путь: " + (path.Count - 1) + " ходов", Play.Text("Маршрут"));
        Assert.Equal("Затраты в пути: " + Global.MoneyText((path.Count - 1) * -3), Play.Text("Расходы в пути"));
        Assert.Equal("Вы еще не посетили это место", Play.Text("Товары поселения"));
        // A hovered settlement's model is drawn red.
        Assert.Equal(Color.red, Play.SettlementObject(target).GetComponentInChildren<Renderer>().material.color);

        Play.Run("key Alpha3", "click", "point none");
        // The click takes the first move at once: one tile along the path and one turn. It also
        // charges 3 coins of expenses plus the 12-coin loan payment against the starting 800.
        Assert.Equal(path[1], Player.Position);
        Assert.Equal(59, Player.TurnsLeft);
        Assert.Equal(800 - 3 - 12, Player.PlayerEconomy.CurrentMoney);
        Transform vagon = Host.SceneObjects.First(x => x.name == "Повозка").transform;
        Vector3 before = vagon.position;
        Play.Run("wait 0.02");
        // Over one 0.02 s wait the wagon is expected to cover 15 × Commands.FrameTime, checked to
        // three decimals.
        Assert.Equal(15f * Commands.FrameTime, Vector3.Distance(before, vagon.position), 3);

        if (path.Count > 2)
        {
            // Only a route of two or more moves can be stopped midway. Q leaves the player on the
            // first path tile, still in the world, once the wagon stops; TravelTo then resumes the
            // trip.
            Play.Run("key Q");
            Play.Until(() => !Global.PlayerDrawer.IsMoving());
            Assert.Equal(path[1], Player.Position);
            Assert.Equal(GameState.World, Global.GameState);
            Play.TravelTo(target);
        }
        else
        {
            // A one-move route has already reached the target, so only the entry into the
            // settlement remains.
            Play.Until(() => Global.GameState == GameState.Settlement);
        }

        Assert.Equal(target.Position, Player.Position);
        // Every move costs one turn, so the turns left are 60 minus the moves of the path.
        Assert.Equal(60 - (path.Count - 1), Player.TurnsLeft);
        Assert.True(target.HasPlayerMet);
    }

    [Fact]
    public void TheCameraScrollsZoomsTurnsJumpsAndFollows()
    {
        Play.NewGame();
        Transform camera = Camera.main.transform;
        Transform vagon = Host.SceneObjects.First(x => x.name == "Повозка").transform;

        Vector3 start = camera.position;
        // Holding the pointer at the right edge of a 1920-wide screen for 0.2 s scrolls the camera
        // along +x. The pointer then goes back to the centre before the next checks.
        Play.Run("mouse 1919 540", "wait 0.2", "mouse 960 540");
        Assert.True(camera.position.x > start.x);

        float height = camera.position.y;
        // Scrolling up by one raises the camera.
        Play.Run("scroll 1");
        Assert.True(camera.position.y > height);

        float yaw = camera.eulerAngles.y;
        Play.Run("right on", "mouse 860 540", "right off", "mouse 960 540");
        // A right-button drag of 100 pixels to the left turns the yaw by 100/1920 of 180 degrees,
        // about 9.4 degrees. The result is wrapped into 0 to 360 and checked to one decimal.
        Assert.Equal((yaw + 100f / 1920f * 180f) % 360f, camera.eulerAngles.y, 1);

        Play.Run("key Space");
        // Space puts the camera 25 units back along its view direction from the wagon.
        Assert.Equal(vagon.position - camera.forward * 25f, camera.position);

        Host.Pointer = Play.SettlementObject(Play.Reachable(x => true));
        Play.Run("wait 0.02", "click", "point none");
        // While the wagon travels, the camera eases toward a point 40 units back from it. The
        // distance to that point must shrink over 0.1 s.
        float distance = Vector3.Distance(camera.position, vagon.position - camera.forward * 40f);
        Play.Run("wait 0.1");
        Assert.True(Vector3.Distance(camera.position, vagon.position - camera.forward * 40f) < distance);
    }

    [Fact]
    public void FamilyPortraitsShowTheirPerksAndTheHelperShowsItsHint()
    {
        Play.NewGame();
        // Pointing at the first family portrait fills the perk panel with the player's name and
        // each perk's text on its own line.
        Play.Run("point Perks Info 0");

        Assert.Equal(Player.Name, Play.Text("Владелец черт"));
        Assert.Equal(string.Join("\n", Player.Perks.Select(x => x.TranslatePerk(true))), Play.Text("Черты"));

        Assert.False(Play.Shown("Справка"));
        // The hint panel stays hidden until the helper is pointed at.
        Play.Run("point Helper");
        Assert.True(Play.Shown("Справка"));
    }

    [Fact]
    public void EnteringASettlementGrowsItsMapWithTheBuildingsOfItsType()
    {
        Play.NewGame();
        // EnterFirst teleports the wagon onto the first village and enters it, so no travel or
        // encounter is involved.
        Settlement here = Play.EnterFirst(x => x.Type == TileType.Village);
        Transform map = Host.SceneObjects.First(x => x.name.StartsWith("Карта ") && x.activeInHierarchy).transform;
        Assert.Equal(Vector3.one, map.localScale);
        Assert.Equal("Карта деревни", map.name);
        // A village map holds exactly these three buildings as direct children, in this order.
        Assert.Equal(new[] { "Market", "Quarter", "Bank" }, Host.SceneObjects.Where(x => x.transform.parent == map).Select(x => x.tag));

        Play.Run("point Bank");
        Assert.Equal("Банк", Play.Text("Здание"));
        // The bank's description counts the settlement's loans.
        Assert.Equal("Доступных кредитов и займов: " + here.Loans.Count, Play.Text("О здании"));

        // Leaving needs the 0.4 s wait before the world state and the hidden map can be checked.
        Play.Run("point none", "press TradeUI.StartLeaveSettlement", "wait 0.4");
        Assert.Equal(GameState.World, Global.GameState);
        Assert.False(map.gameObject.activeSelf);

        // Barracks are looked for only in cities and strongholds, so the fact travels to the
        // nearest of those.
        Settlement barracks = Play.Reachable(x => x.Type == TileType.City || x.Type == TileType.Stronghold);
        Play.TravelTo(barracks);
        Play.Run("point Barrack", "click");
        Assert.True(Play.Shown("Экран казарм"));
        // OpenSettlement is the way back from the barracks screen to the settlement's own
        // interface.
        Play.Run("point none", "press TradeUI.OpenSettlement");
        Assert.False(Play.Shown("Экран казарм"));
        Assert.True(Play.Shown("Интерфейс поселения"));
    }

    [Fact]
    public void MarketTradesMoveGoodsMoneyAndPriceAndRefuseWhatCannotBeDone()
    {
        Play.NewGame();
        // The chosen market must have a ware other than wheat to buy, and its economy must report
        // an empty product slot.
        Economy market = Play.EnterFirst(x => x.Economy.HasEmptyInProducts() && x.Economy.Products.Any(p => p != null && p.Type != ProductType.Wheat)).Economy;
        Play.Run("point Market", "click", "point none");
        Assert.True(Play.Shown("Экран рынка"));

        // This picks a ware the market sells that can be traded and is not wheat. Its product type
        // is then found by matching the display name.
        Tradeble ware = Play.Component<Tradeble>(x => !x.SellEconomy.IsPlayer && x.IsTradeble && x.GetTradeInfo().Name != "Пшеница");
        ProductType type = market.Products.First(x => x != null && Ware.GetWareName(x.Type) == ware.GetTradeInfo().Name).Type;
        int price = ware.GetTradeInfo().FinalPrice;
        int money = Player.PlayerEconomy.CurrentMoney;
        Host.Pointer = ware.gameObject;
        string output = Play.Run("wait 0.02", "click");
        Assert.Contains("♪ Звуки: Монеты", output);
        Assert.Equal(money - price, Player.PlayerEconomy.CurrentMoney);
        Assert.Contains(Player.PlayerEconomy.Products, x => x != null && x.Type == type);
        // Buying pays the shown final price and plays the coin sound. It puts the ware among the
        // player's goods and leaves the market's sell price for that type below its standard
        // price.
        Assert.True(market.SellRates.Find(x => x.Type == type).CurrentPrice < Ware.GetWareStandartPrice(type));

        // The player's own wheat is sold next. Hovering shows its sale price, and the click adds
        // exactly that price.
        Tradeble wheat = Play.Component<Tradeble>(x => x.SellEconomy.IsPlayer && x.GetTradeInfo().Name == "Пшеница");
        Host.Pointer = wheat.gameObject;
        int sellPrice = wheat.GetTradeInfo().FinalPrice;
        money = Player.PlayerEconomy.CurrentMoney;
        Play.Run("wait 0.02");
        Assert.Equal("Цена продажи: " + Global.MoneyText(sellPrice), Play.Text("Цена"));
        Play.Run("click");
        Assert.Equal(money + sellPrice, Player.PlayerEconomy.CurrentMoney);

        // Clones of the goods are kept so that the number of slots of the bought type can be
        // compared at the end.
        Ware[] goods = Player.PlayerEconomy.Products.Select(x => x?.Clone() as Ware).ToArray();
        // A player item that cannot be traded refuses the click with the error sound and shows its
        // price as "Бесценно".
        Tradeble baggage = Play.Component<Tradeble>(x => x.SellEconomy.IsPlayer && !x.IsTradeble);
        Host.Pointer = baggage.gameObject;
        Assert.Contains("♪ Звуки: Ошибка", Play.Run("wait 0.02", "click"));
        Assert.Equal("Бесценно", Play.Text("Цена"));

        // With no money, buying any market ware fails with the error sound.
        Player.PlayerEconomy.SetMoney(0);
        Host.Pointer = Play.Component<Tradeble>(x => !x.SellEconomy.IsPlayer && x.IsTradeble).gameObject;
        Assert.Contains("♪ Звуки: Ошибка", Play.Run("wait 0.02", "click"));

        // Money is plentiful, but every empty slot gets one unit of baggage, so a new ware has
        // nowhere to go.
        Player.PlayerEconomy.SetMoney(100000);
        for (int i = 0; i < Player.PlayerEconomy.Products.Length; i++)
            Player.PlayerEconomy.Products[i] ??= Ware.GetWare(ProductType.Baggage, 1);
        // This looks for a market ware with no unfilled stack of the same name among the goods. If
        // one exists, buying it must fail and leave the money at 100000; if none exists, the check
        // is skipped.
        Tradeble unknown = Play.Component<Tradeble>(x => !x.SellEconomy.IsPlayer && x.IsTradeble
            && !Player.PlayerEconomy.Products.Any(p => Ware.GetWareName(p.Type) == x.GetTradeInfo().Name && p.CurrentCapacity < p.MaxCapacity));
        if (unknown != null)
        {
            Host.Pointer = unknown.gameObject;
            Assert.Contains("♪ Звуки: Ошибка", Play.Run("wait 0.02", "click"));
            Assert.Equal(100000, Player.PlayerEconomy.CurrentMoney);
        }
        // After the filling no slot is null, so x.Type is read only on wares. The number of slots
        // holding the bought type must match the snapshot.
        Assert.Equal(goods.Count(x => x != null && x.Type == type), Player.PlayerEconomy.Products.Count(x => x.Type == type));
    }

    [Fact]
    public void QuarterBridesShowTheirRequirementsMarryOrDecline()
    {
        Play.NewGame();
        Settlement here = Play.EnterFirst(x => x.Type == TileType.Village);
        // NewWife rerolls random brides until one has a single money requirement and another a
        // single payload requirement of at most 800 coins, the starting money.
        Wife proud = NewWife(x => x.WifeRequirements.Count == 1 && x.WifeRequirements[0].Type == WifeRequirementType.HasMoney);
        Wife willing = NewWife(x => x.WifeRequirements.Count == 1 && x.WifeRequirements[0].Type == WifeRequirementType.Payload && x.WifeRequirements[0].Amount1 <= 800);
        // The quarter's brides are replaced so that their order and requirements are known.
        here.Wives.Clear();
        here.Wives.Add(proud);
        here.Wives.Add(willing);
        // Money is set to exactly the payload, so 0 coins remain after the wedding.
        Player.PlayerEconomy.SetMoney(willing.WifeRequirements[0].Amount1);

        Play.Run("point Quarter");
        Assert.Equal("Потенциальных невест: 2", Play.Text("О здании"));
        Play.Run("click", "point Wife 0");
        Assert.Equal(proud.Name + " (" + proud.GetRarityText() + ")", Play.Text("Невеста"));
        TMP_Text requirement = Play.Component<TMP_Text>(x => x.gameObject.name == "Требование (Clone)");
        Assert.Equal(proud.TranslateRequirements(0), requirement.text);
        // An unmet requirement is drawn red and a met one green. The first bride's requirement is
        // unmet, so clicking her plays the error sound and no marriage takes place.
        Assert.Equal(Color.red, requirement.color);

        string output = Play.Run("click");
        Assert.Contains("♪ Звуки 2: Ошибка", output);
        Assert.Null(Player.Wife);

        Play.Run("point Wife 1");
        Assert.Equal(Color.green, Play.Component<TMP_Text>(x => x.gameObject.name == "Требование (Clone)").color);
        output = Play.Run("click");
        Assert.Contains("♪ Звуки 2: Поцелуй", output);
        Assert.Equal(willing.Name, Player.Wife.Name);
        Assert.Equal(0, Player.PlayerEconomy.CurrentMoney);
        // The wife takes product slot 1 and brings the expenses from 0 to -1.
        Assert.Equal(ProductType.Wife, Player.PlayerEconomy.Products[1].Type);
        Assert.Equal(-1, Player.Expenses);

        Player.PlayerEconomy.SetMoney(1000);
        Play.Run("point none", "press TradeUI.OpenSettlement", "press TradeUI.StartLeaveSettlement", "wait 0.4");
        // After a refill of money the fact travels until a birth encounter, which it expects
        // within 2 to 7 turns.
        PlayUntilEncounter("Роды");
        Assert.InRange(60 - Player.TurnsLeft, 2, 7);
    }

    [Fact]
    public void BankChestsOfferLoansThatTheTraderTakes()
    {
        Play.NewGame();
        Settlement here = Play.EnterFirst(x => x.Type == TileType.Village);
        // The 0.2 s wait lets the first chest's lid swing open, which the rotation check below
        // needs.
        Play.Run("point Bank", "click", "point Loan Chest 0", "wait 0.2");
        Loan loan = here.Loans[0];
        // The panel names a credit or a debt by the loan type; "Займ" covers every type other than
        // Credit.
        string kind = loan.LoanType == LoanType.Credit ? "Кредит" : "Займ";
        Assert.Equal(kind + " на " + loan.Interest + "%", Play.Text("Кредит"));
        Assert.Contains(" - Сумма: " + Global.MoneyText(loan.Amount), Play.Text("Условия кредита"));
        Assert.True(Host.SceneObjects.First(x => x.name == "Крышка" && x.activeInHierarchy).transform.localRotation.eulerAngles.x > 0f);

        int count = here.Loans.Count;
        Play.Run("click");
        // Taking the loan adds its amount to the starting 800, gives the loan to the player and
        // removes it from the bank.
        Assert.Equal(800 + loan.Amount, Player.PlayerEconomy.CurrentMoney);
        Assert.Contains(loan, Player.Loans);
        Assert.Equal(count - 1, here.Loans.Count);

        here.Loans.Clear();
        // With the bank's loans cleared, clicking the bank no longer opens its screen.
        Play.Run("point none", "press TradeUI.OpenSettlement", "point Bank", "click");
        Assert.False(Play.Shown("Экран банка"));
        Play.Run("point none", "press TradeUI.StartLeaveSettlement", "wait 0.4");
        // The first entry of the HUD loan list is the starting credit, so the loan just taken is
        // the second.
        Assert.Contains(kind + ": ", Play.Text("Кредиты").Split('\n')[1]);
    }

    [Fact]
    public void BuyingTheMansionWinsAndTooLittleMoneyIsDeclined()
    {
        Play.NewGame();
        Play.EnterFirst(x => x.HasMansion);
        Play.Run("point Mansion", "click", "point none");
        Animator banker = Host.SceneObjects.First(x => x.name == "Управляющий").GetComponent<Animator>();

        // The starting 800 coins are not enough: the error sound plays and the manager's animator
        // gets pose 98.
        string output = Play.Run("press MansionButton.TryPay");
        Assert.Contains("♪ Звуки: Ошибка", output);
        Assert.Equal(98, banker.GetInteger("Pose"));

        // With 5000 coins the purchase goes through: pose 11 is set and the back button is
        // disabled. After 1.6 s the victory cutscene and theme follow.
        Player.PlayerEconomy.SetMoney(5000);
        output = Play.Run("press MansionButton.TryPay");
        Assert.Equal(11, banker.GetInteger("Pose"));
        Assert.False(Host.SceneObjects.First(x => x.name == "Назад из поместья").GetComponent<Button>().interactable);
        output += Play.Run("wait 1.6");
        Assert.True(Play.Shown("Катсцена: Победа"));
        Assert.Contains("♪ Музыка: Тема победы", output);
    }

    [Fact]
    public void RestartAfterAnEndingStartsAPlayableNewGame()
    {
        Play.NewGame();
        // Expenses of -1000 make the money negative after the first move, which brings the ruin
        // cutscene within 0.3 s.
        Player.Expenses = -1000;
        Host.Pointer = Play.SettlementObject(Play.Reachable(x => true));
        Play.Run("wait 0.02", "click", "point none", "wait 0.3");
        Assert.True(Play.Shown("Катсцена: Разорение"));

        // Restarting goes back to the menu and clears the game-over flag. The next game must start
        // with 0 expenses again and spend turns on travel.
        Play.Run("press MapStarterTweak.RestartGame");
        Assert.True(Play.Shown("Меню"));
        Assert.False(Global.GameOver);
        Play.Run("press MenuManager.StartGame");
        Play.Until(() => Global.GameState == GameState.World);
        Assert.Equal(0, Player.Expenses);
        Play.TravelTo(Play.Reachable(x => true));
        Assert.True(Player.TurnsLeft < 60);
    }

    [Fact]
    public void RoadEncountersStopTheWagonAndApplyTheirOutcome()
    {
        Play.NewGame();
        // A target at least five moves away leaves room for two encounters on one trip.
        Settlement target = Play.Reachable(x => true, 5);
        Host.Pointer = Play.SettlementObject(target);
        Play.Run("wait 0.02", "click", "point none");

        // This is the money expected after the first turn's 12-coin loan payment, before the
        // encounter is played.
        int money = Player.PlayerEconomy.CurrentMoney - 12;
        Play.Until(() => Play.Shown("Событие"));
        Assert.Equal("Разбойники", Play.Text("Название события"));
        Play.Until(() => !Global.PlayerDrawer.IsMoving());
        string output = Play.Run("press EncounterManager.PlayEncounter");
        bool robbed = output.Contains("Разбойники отняли половину ваших денег.");
        // Bandits either rob half or leave the money alone. Integer halving keeps the odd coin
        // with the player, so 789 becomes 789 - 394 = 395.
        Assert.Equal(robbed ? money - money / 2 : money, Player.PlayerEconomy.CurrentMoney);

        // Closing the encounter resumes the interrupted trip. The next encounter on it is the tax
        // collector, who takes 50 coins.
        Play.Run("press EncounterManager.CloseEncounter", "wait 0.1");
        Assert.True(Global.PlayerDrawer.IsMoving());
        Play.Until(() => Play.Shown("Событие"));
        Assert.Equal("Мытарь", Play.Text("Название события"));
        money = Player.PlayerEconomy.CurrentMoney;
        Play.Run("press EncounterManager.PlayEncounter");
        Assert.Equal(money - 50, Player.PlayerEconomy.CurrentMoney);
    }

    [Fact]
    public void ABirthPassesTheParentsPerksToTheChild()
    {
        Play.NewGame();
        // The bride has at least one perk, so there are perks to inherit, and the wife ware is
        // added as well.
        Player.Wife = NewWife(x => x.Perks.Count > 0);
        Player.PlayerEconomy.AddProduct(ProductType.Wife, 1);
        // A birth encounter is queued directly rather than waited for.
        Global.EncounterManager.AddEncounter(new Encounter { Name = "Роды", CheckType = EncounterCheckType.Birth, PositiveText = "В семье родился сын." }, 0, true, false);
        // These are the perk indices of both parents; each of the child's perks must be one of
        // them.
        List<int> parents = Player.Perks.Concat(Player.Wife.Perks).Select(x => x.PerkIndex).ToList();

        PlayUntilEncounter("Роды");
        Play.Run("press EncounterManager.PlayEncounter");
        Assert.True(Play.Shown("Рождение"));
        Play.Until(() => Player.Inheritors.Count == 1);
        Assert.All(Player.Inheritors[0].Perks, x => Assert.Contains(x.PerkIndex, parents));

        Play.Run("press BirthManager.ExitBirth");
        // Leaving the birth screen shows the encounter's positive text, adds a child ware and
        // lowers the expenses to -1.
        Assert.Equal("В семье родился сын.", Play.Text("Текст события"));
        Assert.Contains(Player.PlayerEconomy.Products, x => x != null && x.Type == ProductType.Child);
        Assert.Equal(-1, Player.Expenses);
        Play.Run("press EncounterManager.CloseEncounter");
        Play.BackToWorld();
        // Back in the world, three family portraits are active.
        Assert.Equal(3, Host.SceneObjects.Count(x => x.tag == "Perks Info" && x.activeInHierarchy));

        MerchantPerk Kind() => new MerchantPerk(true, (int)MerchantGoodPerk.Kind, false, 2);
        // Both parents get two level-2 Kind perks each, and the second child's single Kind perk is
        // expected at level 4.
        Player.Perks = new List<MerchantPerk> { Kind(), Kind() };
        Player.Wife.Perks.Clear();
        Player.Wife.Perks.AddRange(new[] { Kind(), Kind() });
        Global.EncounterManager.AddEncounter(new Encounter { Name = "Роды", CheckType = EncounterCheckType.Birth }, 0, true, false);
        PlayUntilEncounter("Роды");
        Play.Run("press EncounterManager.PlayEncounter");
        Play.Until(() => Player.Inheritors.Count == 2);
        Assert.Equal(4, Player.Inheritors[1].Perks.Single(x => x.PerkIndex == (int)MerchantGoodPerk.Kind).PerkLevel);

        // Every slot except the wife's is filled with a child before the birth screen is left.
        for (int i = 0; i < Player.PlayerEconomy.Products.Length; i++)
            if (Player.PlayerEconomy.Products[i]?.Type != ProductType.Wife)
                Player.PlayerEconomy.Products[i] = Ware.GetWare(ProductType.Child, 1);
        Play.Run("press BirthManager.ExitBirth");
        Assert.Equal(-2, Player.Expenses);
        // The expenses drop to -2, and exactly 11 slots hold a child.
        Assert.Equal(11, Player.PlayerEconomy.Products.Count(x => x.Type == ProductType.Child));
    }

    [Fact]
    public void WhenTheTurnsRunOutTheChosenHeirInherits()
    {
        Play.NewGame();
        Inheritor favourite = new Inheritor();
        // A BestInheritor perk gives the favourite 100%. The level-2 Charismatic heir gets a share
        // that depends on his love.
        favourite.SetPerks(new List<MerchantPerk> { new MerchantPerk(true, (int)MerchantGoodPerk.BestInheritor, false, 1) });
        Inheritor heir = new Inheritor();
        heir.SetPerks(new List<MerchantPerk> { new MerchantPerk(true, (int)MerchantGoodPerk.Charismatic, false, 2) });
        Player.Inheritors.Add(favourite);
        Player.Inheritors.Add(heir);
        // With one turn left, the next turn brings the merchant's death.
        Player.TurnsLeft = 1;
        // The first settlement's bride list is kept so that its replacement after the inheritance
        // can be checked.
        List<Wife> brides = Global.Settlements[0].Wives;

        PlayUntilEncounter("Смерть торговца");
        Play.Run("press EncounterManager.PlayEncounter", "wait 0.3", "point Inheritor 0");
        Assert.Equal(favourite.Name, Play.Text("Наследник"));
        Assert.Contains("Получит 100%", Play.Text("Доля"));

        Play.Run("point Inheritor 1");
        float[] shares = { 0.1f, 0.2f, 0.4f, 0.6f, 0.8f, 1, 1.25f, 1.5f, 1.75f, 2 };
        // Share = 90 / 2 × the multiplier for the heir's love, rounded and clamped to 50–100. Love
        // 3 gives 45 × 0.6 = 27, so 50; love 8 gives 45 × 1.75 = 78.75, so 79.
        int share = Mathf.Clamp(Mathf.RoundToInt(90f / 2 * shares[heir.Love]), 50, 100);
        Assert.Contains("Получит " + share + "%", Play.Text("Доля"));
        int money = Player.PlayerEconomy.CurrentMoney;
        Play.Run("click", "wait 0.6");
        Assert.Equal(Mathf.RoundToInt(money * share / 100f), Player.PlayerEconomy.CurrentMoney);
        // The wheat left is the same share of 5 units: with 79% it is 3.95, rounded to 4.
        Assert.Equal(Mathf.RoundToInt(5 * share / 100f), Player.PlayerEconomy.Products.Where(x => x != null && x.Type == ProductType.Wheat).Sum(x => x.CurrentCapacity));
        Play.Run("press HeritageManager.ExitHeritage", "press EncounterManager.CloseEncounter");
        Assert.Equal(heir.Name, Player.Name);
        // The player takes on the heir's name, charisma 2 from the level-2 perk, skin colours,
        // fresh turns and expenses of 3, with no heirs left.
        Assert.Equal(2, Player.Charisma);
        Assert.Equal(heir.Skins.Select(x => x.Color), Player.Skins.Select(x => x.Color));
        Assert.True(Player.TurnsLeft > 0);
        Assert.Equal(3, Player.Expenses);
        Assert.Empty(Player.Inheritors);
        // NotSame shows that the bride list was replaced by a new list.
        Assert.NotSame(brides, Global.Settlements[0].Wives);

        Play.BackToWorld();
        Assert.Equal(heir.Name, Play.Text("Имя"));

        // Inheritate is called directly with a perkless heir and every slot filled, and the skins
        // must still be copied.
        Inheritor last = new Inheritor();
        last.SetPerks(new List<MerchantPerk>());
        for (int i = 0; i < Player.PlayerEconomy.Products.Length; i++)
            Player.PlayerEconomy.Products[i] ??= Ware.GetWare(ProductType.Child, 1);
        Player.Inheritate(last, 100);
        Assert.Equal(last.Skins, Player.Skins);
    }

    [Fact]
    public void MoneyBelowZeroAfterATurnEndsTheGame()
    {
        Play.NewGame();
        // Expenses of -1000 drive the money below zero after one move.
        Player.Expenses = -1000;
        Host.Pointer = Play.SettlementObject(Play.Reachable(x => true));
        string output = Play.Run("wait 0.02", "click", "point none", "wait 0.5");

        Assert.True(Global.GameOver);
        Assert.True(Play.Shown("Катсцена: Разорение"));
        // Exactly one defeat-theme line means the ending started once, and the wagon must have
        // stopped.
        Assert.Equal(1, output.Split('\n').Count(x => x == "♪ Музыка: Тема поражения"));
        Assert.False(Global.PlayerDrawer.IsMoving());
    }

    [Fact]
    public void DyingWithoutAnHeirEndsTheGame()
    {
        Play.NewGame();
        // With one turn left and no heirs, the death encounter leads to the end-of-line cutscene
        // and the menu state.
        Player.TurnsLeft = 1;

        PlayUntilEncounter("Смерть торговца");
        string output = Play.Run("press EncounterManager.PlayEncounter", "press EncounterManager.CloseEncounter", "wait 0.1");
        Assert.True(Global.GameOver);
        Assert.True(Play.Shown("Катсцена: Конец рода"));
        Assert.Equal(GameState.Menu, Global.GameState);
        Assert.Contains("♪ Музыка: Тема поражения", output);
    }

    [Fact]
    public void SkinsRecolourTheModelsAndMusicBoxPlaysTheClipOfEachSound()
    {
        Play.NewGame();
        GameObject driver = Host.SceneObjects.First(x => x.name == "Возница");
        // The driver's texture holds the four skin colours in its first four pixels, followed by
        // white.
        Color[] pixels = ((Texture2D)driver.GetComponent<Renderer>().material.mainTexture).GetPixels();
        Assert.Equal(Player.Skins.Select(x => x.Color), pixels.Take(4));
        Assert.Equal(Color.white, pixels[4]);

        // TakePlayed first empties the record of played clips, so only the loop's clips are
        // compared.
        Host.TakePlayed();
        foreach (AudioType type in System.Enum.GetValues(typeof(AudioType)))
            Global.MusicBox.PlayAudio(type, AudioSourceType.Sounds);
        // Every AudioType is played once on the sounds source, and the clips come back in enum
        // order. Names beginning with "Шаги" are cut to that word, so the step clip is compared by
        // its prefix only.
        Assert.Equal(new[] { "Щелчок", "Шаги", "Монеты", "Ошибка", "Ворота", "Дорога", "Поцелуй", "Событие", "Сундук", "Черта", "Колыбельная", "Колокол",
            "Скрип повозки", "Тема меню", "Тема вступления", "Тема мира", "Тема поражения", "Тема победы" },
            Host.TakePlayed().Select(x => x.Substring("Звуки: ".Length)).Select(x => x.StartsWith("Шаги") ? "Шаги" : x).ToArray());
    }

    /// <summary>
    /// Travels from settlement to settlement, playing the other encounters, until this one opens.
    /// </summary>
    static void PlayUntilEncounter(string name)
    {
        // Each round leaves a settlement if inside one and sends a stopped wagon to the nearest
        // reachable settlement. It then waits for an encounter or an arrival, returns on the named
        // encounter, and otherwise plays and closes the encounter and goes on.
        for (int i = 0; i < 40; i++)
        {
            if (Global.GameState == GameState.Settlement)
                Play.Run("press TradeUI.StartLeaveSettlement", "wait 0.4");
            if (!Global.PlayerDrawer.IsMoving())
            {
                Host.Pointer = Play.SettlementObject(Play.Reachable(x => true));
                Play.Run("wait 0.02", "click", "point none");
            }
            Play.Until(() => Play.Shown("Событие") || Global.GameState == GameState.Settlement);
            if (Play.Shown("Событие") && Play.Text("Название события") == name)
                return;
            if (Play.Shown("Событие"))
                Play.Run("press EncounterManager.PlayEncounter", "press EncounterManager.CloseEncounter");
        }
        // After 40 rounds without the encounter, the fact fails with its name.
        Assert.Fail("Событие не открылось: " + name);
    }

    static Wife NewWife(System.Func<Wife, bool> filter)
    {
        Wife wife = new Wife();
        // Draws repeat, with no limit, until a bride passes the filter.
        while (!filter(wife))
            wife = new Wife();
        return wife;
    }
}
