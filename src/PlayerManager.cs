/*
 * Holds the starting settings and sets up the player in two phases. SetupPlayerVariables resets
 * Player data for a new run: goods, money, looks, traits, generated perks, turns, family and
 * faction standing. InitializePlayer runs once world objects exist; it places the player at a
 * random settlement, grants the first loan and switches to world play.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerManager : MonoBehaviour
{

    [SerializeField]
    private int startingMoney;
    [SerializeField]
    private int defaultMaxTurns;

    public int DefaultMaxTurns { get { return defaultMaxTurns; } }

    private void Awake()
    {
        Global.PlayerManager = this;
    }

    private void Start()
    {

    }

    public void InitializePlayer() {

        // Needs Global.Settlements to be filled; the start tile is a random settlement's position.
        Player.Position = Global.Settlements[Random.Range(0, Global.Settlements.Count)].Position;

        // Must follow the position change, because TeleportPlayer reads the tile at
        // Player.Position.
        Global.PlayerDrawer.TeleportPlayer();

        Global.BankManager.GetFirstLoan();

        Global.GameState = GameState.World;
        Global.MusicBox.PlayAudio(AudioType.WorldTheme, AudioSourceType.Music);
        Global.GameUI.RedrawWorldUI();
    }

    public void SetupPlayerVariables()
    {
        // Twelve ware slots; only the first gets 5 wheat, and the rest stay null.
        Ware[] wares = new Ware[12];

        wares[0] = Ware.GetWare(ProductType.Wheat, 5);

        Debug.Log("Startwares: " + wares.Length);

        // Economy

        Player.Name = Global.GenerateMaleName();
        Player.PlayerEconomy = new Economy(wares, startingMoney);

        // Appearance

        Player.Avatar = MaleAvatar.Peasant;
        Player.Skins = new List<CharacterSkin> { Global.GetSkin(ReplacerType.Body),
                                                 Global.GetSkin(ReplacerType.Hair),
                                                 Global.GetSkin(ReplacerType.Eyes),
                                                 Global.GetSkin(ReplacerType.Clothes)};

        // Perks

        Player.Kindness = 0;
        Player.Moderation = 0;
        Player.Defiance = 0;

        Player.MerchantSkills = 0;
        Player.Charisma = 0;
        Player.InventoryManager = 0;

        Player.Longivity = 0;

        // --- Genetics ---

        Player.Perks = Wife.GenerateGenetics(2, 1, true);
        // The generated perks are stored and also passed to InheritatePerks.
        Player.InheritatePerks(Player.Perks);

        Player.SetBaggage();

        // Turns

        Player.SetTurns();
        Player.TurnsMax = DefaultMaxTurns;
        // Turns start full, at the default maximum.
        Player.TurnsLeft = Player.TurnsMax;

        // Expenses 

        Player.Expenses = 0;

        // Family

        Player.Wife = null;
        Player.Loans = new List<Loan>();
        Player.Inheritors = new List<Inheritor>();

        // Reputation

        Player.Reputations = new List<FactionReputation> {
            new FactionReputation(Factions.Humans, 0),
            new FactionReputation(Factions.Elves, 0),
            new FactionReputation(Factions.Dwarfs, 0),
            new FactionReputation(Factions.Orcs, 0)
        };
    }
}
