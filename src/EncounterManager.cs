/*
 * Runs the road encounters of a run through one queue. AddFirstEncounters and SetBirthEncounters
 * fill it, and Start hooks ProceedEncounters to the time manager, so each proceed counts every
 * entry down and, while no encounter is open, opens the first one that is due. OpenEncounter puts
 * the game in the menu state and stops the drawer. PlayEncounter then checks the encounter,
 * applies the chosen effect and either hands over to the birth or heritage screen or shows the
 * outcome at once. CloseEncounter clears the current encounter and resumes the world unless the
 * game is over.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Queues the encounters and opens the first due one on each turn. An outtimed encounter opens on
/// the turn the trader's turns run out; a timed one belongs to the current trader.
/// </summary>
public class EncounterManager : MonoBehaviour
{
    [SerializeField] private GameObject encounterUI;
    [SerializeField] private TMP_Text encounterName;
    [SerializeField] private TMP_Text encounterText;
    [SerializeField] private GameObject playButton;
    [SerializeField] private GameObject closeButton;

    [Space]
    [SerializeField] private List<Encounter> firstEncounters;
    [SerializeField] private Encounter birthEncounter;
    [SerializeField] private int birthsAmount;
    [SerializeField] private Vector2Int birthTurnsRange;
    [SerializeField] private List<Encounter> outtimedEncounters;

    /// <summary>
    /// Turns counts down by one on each proceed. IsTimed marks the entries that
    /// ClearTimedEncounters removes. IsOuttimed entries ignore Turns and fall due once
    /// Player.TurnsLeft reaches zero.
    /// </summary>
    private class QueuedEncounter
    {
        public Encounter Encounter;
        public int Turns;
        public bool IsTimed;
        public bool IsOuttimed;
    }

    private List<QueuedEncounter> queue = new List<QueuedEncounter>();
    /// <summary>
    /// Null while no encounter is open; while it is set, no other encounter can open, and
    /// PlayEncounter reads it.
    /// </summary>
    private Encounter current;
    /// <summary>
    /// Outcome text chosen by PlayEncounter and shown by StartEndEncounter, which may run only
    /// after the birth or heritage screen closes.
    /// </summary>
    private string endText;

    private void Awake() => Global.EncounterManager = this;

    private void Start()
    {
        Global.TimeManager.OnProceedTime += ProceedEncounters;
    }

    public void AddEncounter(Encounter encounter, int turns, bool isTimed, bool isOuttimed)
    {
        if (isOuttimed)
            queue.RemoveAll(x => x.IsOuttimed);

        queue.Add(new QueuedEncounter { Encounter = encounter, Turns = turns, IsTimed = isTimed, IsOuttimed = isOuttimed });
    }

    public void AddFirstEncounters()
    {
        foreach (Encounter encounter in firstEncounters)
            AddEncounter(encounter, encounter.Turn, false, false);

        SetOuttimedEncounters();
    }

    public void SetBirthEncounters()
    {
        for (int i = 0; i < birthsAmount; i++)
            AddEncounter(birthEncounter, Global.RND.Next(birthTurnsRange.x, birthTurnsRange.y), true, false);
    }

    public void ClearTimedEncounters()
    {
        queue.RemoveAll(x => x.IsTimed);
    }

    public void SetOuttimedEncounters()
    {
        foreach (Encounter encounter in outtimedEncounters)
            AddEncounter(encounter, 0, true, true);
    }

    private void ProceedEncounters(GameActionType type)
    {
        // Every entry counts down even while an encounter is open, so an entry that falls due
        // meanwhile waits, with Turns below zero, and opens on a later proceed.
        foreach (QueuedEncounter queued in queue)
            queued.Turns--;

        // At most one encounter opens per proceed: the first due entry in insertion order. For
        // example, if two entries stand at Turns 1 and 0 after the countdown, the first one added
        // opens. An outtimed entry is due once Player.TurnsLeft is zero or less, whatever its
        // Turns.
        QueuedEncounter due = current == null ? queue.Find(x => x.IsOuttimed ? Player.TurnsLeft <= 0 : x.Turns <= 0) : null;

        if (due != null)
        {
            queue.Remove(due);
            OpenEncounter(due.Encounter);
        }
        else if (Player.CheckGameLoss())
        {
            // The loss check runs only on proceeds where no encounter opens; here a loss only
            // stops the drawer.
            Global.PlayerDrawer.StopMoving();
        }
    }

    private void OpenEncounter(Encounter encounter)
    {
        current = encounter;
        // The menu state and the stopped drawer hold the world still until CloseEncounter restores
        // both.
        Global.GameState = GameState.Menu;
        Global.PlayerDrawer.StopMoving();
        Global.MusicBox.PlayAudio(AudioType.EncounterArrive, AudioSourceType.Sounds2);

        encounterUI.SetActive(true);
        encounterName.text = encounter.Name;
        encounterText.text = encounter.Text;
        playButton.SetActive(true);
        closeButton.SetActive(false);
    }

    public void PlayEncounter()
    {
        // Check runs before the effect because a Payload check already takes the money.
        bool isPositive = Check(current);
        endText = isPositive ? current.PositiveText : current.NegativeText;
        ApplyEffect(isPositive ? current.PositiveEffect : current.NegativeEffect);

        // A passing Birth or Heritage check defers the outcome text to that screen instead of
        // showing it here.
        if (isPositive && current.CheckType == EncounterCheckType.Birth)
            Global.BirthManager.StartBirth();
        else if (isPositive && current.CheckType == EncounterCheckType.Heritage)
            Global.HeritageManager.StartHeritage();
        else
            StartEndEncounter();
    }

    /// <summary>
    /// Shows the outcome of the played encounter; the birth and heritage screens call it when they
    /// close.
    /// </summary>
    public void StartEndEncounter()
    {
        encounterText.text = endText;
        playButton.SetActive(false);
        closeButton.SetActive(true);
    }

    public void CloseEncounter()
    {
        encounterUI.SetActive(false);
        current = null;

        // With the game over, the state is left as it is and the drawer stays stopped.
        if (Global.GameOver)
            return;

        Global.GameState = GameState.World;
        Global.PlayerDrawer.ContinueMoving();
    }

    private bool Check(Encounter encounter)
    {
        switch (encounter.CheckType)
        {
            case EncounterCheckType.MoneyCheck:
                return Player.PlayerEconomy.CurrentMoney >= encounter.Amount;
            case EncounterCheckType.Payload:
                // Payload both checks and pays: the amount goes through PayAmount only when the
                // player can cover it, and nothing is taken on failure.
                if (Player.PlayerEconomy.CurrentMoney < encounter.Amount)
                    return false;
                Player.PayAmount(encounter.Amount);
                return true;
            case EncounterCheckType.DefianceCheck:
                // Defiance raises the bound that the random roll must stay under; at Defiance 0
                // the bound is 5.
                return Global.RND.Next(0, 10) < 5 + Player.Defiance;
            case EncounterCheckType.DefianceCheckUp:
                // Up checks pass at or above Amount and Down checks at or below it, so a stat
                // equal to Amount passes both.
                return Player.Defiance >= encounter.Amount;
            case EncounterCheckType.ModerationCheckUp:
                return Player.Moderation >= encounter.Amount;
            case EncounterCheckType.KindnessCheckUp:
                return Player.Kindness >= encounter.Amount;
            case EncounterCheckType.CharismaCheckUp:
                return Player.Charisma >= encounter.Amount;
            case EncounterCheckType.ModerationCheckDown:
                return Player.Moderation <= encounter.Amount;
            case EncounterCheckType.KindnessCheckDown:
                return Player.Kindness <= encounter.Amount;
            case EncounterCheckType.CharismaCheckDown:
                return Player.Charisma <= encounter.Amount;
            case EncounterCheckType.Birth:
                return Player.Wife != null;
            case EncounterCheckType.Heritage:
                return Player.Inheritors.Count > 0;
            case EncounterCheckType.EndOfCredit:
                return Player.Loans.Count == 0;
            default:
                // Any check type not listed here passes.
                return true;
        }
    }

    private void ApplyEffect(EncounterEffectType effect)
    {
        switch (effect)
        {
            case EncounterEffectType.GameoverNoMoney:
            case EncounterEffectType.GameoverNoInheritor:
                // Both game-over effects do nothing beyond calling Player.CheckGameLoss.
                Player.CheckGameLoss();
                break;
            case EncounterEffectType.PayPercentMoney:
                // Amount is a percentage here, and integer division rounds down: 250 money at 10
                // percent pays 2500 / 100 = 25, and 255 money also pays 25.
                Player.PayAmount(Player.PlayerEconomy.CurrentMoney * current.Amount / 100);
                break;
            case EncounterEffectType.LoseHalf:
                // Integer division truncates the loss, so 7 money loses 3 and keeps 4.
                Player.PlayerEconomy.ChangeMoney(-Player.PlayerEconomy.CurrentMoney / 2);
                break;
            case EncounterEffectType.GetRandomMoney:
                Player.PlayerEconomy.ChangeMoney(Global.RND.Next(1, current.Amount + 1));
                break;
            case EncounterEffectType.GetWare:
                Player.PlayerEconomy.AddProduct(current.Ware, current.Amount);
                break;
        }
    }
}
