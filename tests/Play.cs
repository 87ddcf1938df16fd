using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the scene of play/ with its commands, as a player would.
/// </summary>
static class Play
{
    /// <summary>
    /// Builds scene 0 and starts a game with a fixed seed; a fast start waits for the world map.
    /// </summary>
    public static string NewGame(int seed = 1, bool fastStart = true)
    {
        UnityEngine.Random.InitState(seed);
        Scene.FastStart = fastStart;
        string output = Commands.Start() + Commands.Run("press MenuManager.StartGame");
        if (fastStart)
            output += Until(() => Global.GameState == GameState.World);
        return output;
    }

    public static string Run(params string[] lines)
    {
        return string.Concat(lines.Select(Commands.Run));
    }

    /// <summary>
    /// Runs frames until the condition holds; fails after twenty seconds.
    /// </summary>
    public static string Until(Func<bool> condition, float seconds = 20f)
    {
        string output = "";
        Stopwatch clock = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(clock.Elapsed.TotalSeconds < seconds, "Не дождались: " + output + " / " + Global.GameState + " " + Global.PlayerDrawer.IsMoving() + " " + Global.GameOver);
            output += Commands.Run("wait 0.02");
        }
        return output;
    }

    public static string Text(string name)
    {
        return Host.SceneObjects.First(x => x.name == name && x.activeInHierarchy).GetComponent<TMP_Text>().text;
    }

    public static bool Shown(string name)
    {
        return Host.SceneObjects.Any(x => x.name == name && x.activeInHierarchy);
    }

    public static GameObject SettlementObject(Settlement settlement)
    {
        return Global.AddInstanceGrid[settlement.Position.x, settlement.Position.y];
    }

    /// <summary>
    /// The nearest other settlement that the filter takes and a path of at least that many turns
    /// reaches, or null.
    /// </summary>
    public static Settlement Reachable(Func<Settlement, bool> filter, int turns = 1)
    {
        Pathfinder pathfinder = new Pathfinder(Global.PathfinderGrid);
        return Global.Settlements.Where(x => x.Position != Player.Position && filter(x))
            .Select(x => (settlement: x, path: pathfinder.FindPath(Player.Position, x.Position)))
            .Where(x => x.path != null && x.path.Count > turns).OrderBy(x => x.path.Count).Select(x => x.settlement).FirstOrDefault();
    }

    /// <summary>
    /// Clicks a settlement on the map and waits until the wagon has entered it, playing the
    /// encounters on the way.
    /// </summary>
    public static string TravelTo(Settlement settlement)
    {
        Host.Pointer = SettlementObject(settlement);
        string output = Run("wait 0.02", "click", "point none");
        while (true)
        {
            output += Until(() => Global.GameState == GameState.Settlement || Shown("Событие") && !Global.PlayerDrawer.IsMoving());
            if (Global.GameState == GameState.Settlement)
                return output + Run("wait 0.4");
            output += Run("press EncounterManager.PlayEncounter", "press EncounterManager.CloseEncounter");
        }
    }

    /// <summary>
    /// Waits for the wagon to stop, playing the encounters on the way, and leaves the settlement it
    /// may have entered.
    /// </summary>
    public static void BackToWorld()
    {
        Until(() => Shown("Событие") || !Global.PlayerDrawer.IsMoving() && Global.GameState != GameState.Menu);
        while (Shown("Событие"))
        {
            Run("press EncounterManager.PlayEncounter", "press EncounterManager.CloseEncounter");
            Until(() => Shown("Событие") || !Global.PlayerDrawer.IsMoving() && Global.GameState != GameState.Menu);
        }
        if (Global.GameState == GameState.Settlement)
            Run("press TradeUI.StartLeaveSettlement", "wait 0.4");
    }

    /// <summary>
    /// Puts the wagon on the first settlement that the filter takes and enters it by a click.
    /// </summary>
    public static Settlement EnterFirst(Func<Settlement, bool> filter)
    {
        Settlement settlement = Global.Settlements.First(filter);
        Player.Position = settlement.Position;
        Global.PlayerDrawer.TeleportPlayer();
        Host.Pointer = SettlementObject(settlement);
        Run("wait 0.02", "click", "point none");
        Until(() => Global.GameState == GameState.Settlement);
        Run("wait 0.4");
        return settlement;
    }

    public static T Component<T>(Func<T, bool> filter = null) where T : Component
    {
        return Host.SceneObjects.Where(x => x.activeInHierarchy).Select(x => x.GetComponent<T>())
            .FirstOrDefault(x => x != null && (filter == null || filter(x)));
    }
}
