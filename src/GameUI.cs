/*
 * Drives the world-map HUD and the hover tooltips. In the World state, Update rewrites the
 * player's name, turns, money, expenses and loans every frame, and rebuilds the family portraits
 * only when flagged. It then raycasts from the cursor: a helper object shows a hint, a settlement
 * is highlighted and described along with its route, and a family portrait shows its perks.
 * Left-clicking a settlement either sends the player's piece along the stored path or, when the
 * player already stands there, asks the trade UI to enter it. The fields lastPos, lastPath and
 * lastSettlement persist between frames, so path finding and tooltip setup run once per hover
 * rather than every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
public class GameUI : MonoBehaviour
{
    [SerializeField] private LayerMask layerMask;
    [Space]
    [Header("World UI")]
    [SerializeField] private GameObject worldUI;
    [SerializeField] private GameObject worldObjectUI;
    [SerializeField] private TMP_Text characterName;
    [SerializeField] private TMP_Text turnsLeft;
    [SerializeField] private TMP_Text moneyLabel;
    [SerializeField] private TMP_Text expensesLabel;
    [SerializeField] private TMP_Text loansLabel;
    [SerializeField] private GameObject loansRect;
    [SerializeField] private Transform familyAnchor;
    [SerializeField] private Vector3 familyAddVector;
    [SerializeField] private Vector3 childAddVector;
    [Header("World Info")]
    [SerializeField] private RectTransform viewSettlementRect;
    [SerializeField] private Image viewSettlementBack;
    [SerializeField] private TMP_Text viewSettlementName;
    [SerializeField] private TMP_Text viewSettlementArchetype;
    [SerializeField] private TMP_Text viewSettlementRoute;
    [SerializeField] private TMP_Text viewSettlementRouteExpenses;
    [SerializeField] private TMP_Text viewSettlementError;
    [SerializeField] private TMP_Text viewSettlementWares;
    [Header("Perks Info")]
    [SerializeField] private RectTransform viewPerksRect;
    [SerializeField] private Image viewPerksBack;
    [SerializeField] private TMP_Text viewPerksName;
    [SerializeField] private TMP_Text viewPerksText;
    [Header("Helper Info")]
    [SerializeField] private GameObject helperRect;
    [SerializeField] private Image helperIcon;
    [Header("Loss Screen")]
    [SerializeField] private GameObject lossScreen;
    [SerializeField] private TMP_Text lossCauseLabel;
    List<Vector2Int> lastPath = new();
    Pathfinder pathfinder;
    Vector2Int lastPos;
    Settlement lastSettlement;
    List<GameObject> instances = new();
    bool redrawFamily = true;
    IEnumerator helperC;
    bool isHelped;
    /// <summary>
    /// Registers the instance in Global and hides the world panels until the first RedrawWorldUI
    /// shows them; it also starts the helper icon's blink loop.
    /// </summary>
    private void Awake()
    {
        Global.GameUI = this;
        worldUI.SetActive(false);
        worldObjectUI.SetActive(false);
        viewSettlementRect.gameObject.SetActive(false);
        helperC = BlinkHelper();
        StartCoroutine(helperC);
    }
    /// <summary>
    /// Each cycle fades the icon to yellow and back over one second. A finished IEnumerator can't
    /// be replayed, so a fresh one is created and stored in helperC, and it is started only while
    /// the helper hasn't been hovered; once isHelped is set, the chain stops after the current
    /// cycle.
    /// </summary>
    IEnumerator BlinkHelper()
    {
        helperIcon.CrossFadeColor(Color.yellow, 0.5f, false, false);
        yield return new WaitForSeconds(0.5f);
        helperIcon.CrossFadeColor(Color.white, 0.5f, false, false);
        yield return new WaitForSeconds(0.5f);
        helperC = BlinkHelper();
        if(!isHelped)
        {
            StartCoroutine(helperC);
        }
    }
    /// <summary>
    /// Destroys every portrait made by TryRedrawFamily and empties the list, so the next rebuild
    /// starts from nothing.
    /// </summary>
    void ClearInstances()
    {
        foreach (var item in instances)
        {
            Destroy(item);
        }
        instances.Clear();
    }
    public void UpdateFamilyView()
    {
        // TryRedrawFamily is a no-op unless this flag is set, so portraits are rebuilt only on
        // demand and not every frame: by the next RedrawWorldUI, once the world objects are shown.
        redrawFamily = true;
    }
    /// <summary>
    /// Called every frame from Update in the World state and once from ShowLossScreen, so each
    /// label is fully reassigned on every call.
    /// </summary>
    public void RedrawWorldUI()
    {
        worldUI.SetActive(true);
        worldObjectUI.SetActive(true);
        characterName.text = Player.Name;
        turnsLeft.text = Player.TurnsLeft + " / " + Player.TurnsMax;
        moneyLabel.text = Global.MoneyText(Player.PlayerEconomy.CurrentMoney);
        expensesLabel.text = Global.MoneyText(Player.Expenses) + " / ход";

        // Reset first because the loop below appends with +=; without this, the loan lines would
        // pile up every frame.
        loansLabel.text = "";

        if (Player.Loans.Count > 0)
        {
            loansLabel.gameObject.SetActive(true);
            for (int i = 0; i < Player.Loans.Count; i++)
            {
                if (Player.Loans[i].LoanType == LoanType.Credit)
                {
                    loansLabel.text += "Кредит: платить по " + Global.MoneyText(Player.Loans[i].GetCreditExpences()) + " в течение " + Player.Loans[i].TimeDue + " ходов\n";
                }
                else
                {
                    loansLabel.text += "Займ: оплатить " + Global.MoneyText(Player.Loans[i].GetPayAmount()) + " через " + Player.Loans[i].TimeDue + " ходов\n";
                }
            }
        }
        else
        {
            loansLabel.gameObject.SetActive(false);
        }

        TryRedrawFamily();
    }
    /// <summary>
    /// Lays out portraits from familyAnchor, with w counting the figures already placed: the player
    /// sits at the anchor, the wife at 1 × familyAddVector, and each child at w × familyAddVector +
    /// childAddVector. For example, with a wife and two children, the children land at 2× and 3×;
    /// with no wife, the first child lands at 1×.
    /// </summary>
    public void TryRedrawFamily()
    {
        if (redrawFamily)
        {
            int w = 0;
            ClearInstances();

            // The Avatar value cast to int indexes the Database prefab list, so the enum order and
            // the list order must agree.
            GameObject man = Instantiate(Global.DB.MaleCharacterPrefabs[(int)Player.Avatar], familyAnchor);
            man.transform.localScale = new Vector3(0.25f, 0.25f, 0.25f);
            man.GetComponentInChildren<ColorReplacerManager>().SetSkin(Player.Skins);
            // MeshCutter hides its listed meshes, turns off shadows on its unshadowed list and
            // disables its listed colliders, so only colliders outside that list remain for the
            // hover raycast.
            man.GetComponent<MeshCutter>().CutMesh();
            man.GetComponent<PerksInfo>().Setup(Player.Perks, Player.Name);
            // Update's raycast switch matches this tag to open the perks tooltip, which reads what
            // PerksInfo.Setup stored on the portrait.
            man.tag = "Perks Info";
            instances.Add(man);
            w++;

            if(Player.Wife != null)
            {
                GameObject woman = Instantiate(Global.DB.FemaleCharacterPrefabs[(int)Player.Wife.Avatar], familyAnchor);
                woman.transform.localScale = new Vector3(0.25f, 0.25f, 0.25f);
                woman.transform.localPosition += familyAddVector * w;
                woman.GetComponentInChildren<ColorReplacerManager>().SetSkin(Player.Wife.Skins);
                woman.GetComponent<MeshCutter>().CutMesh();
                woman.GetComponent<PerksInfo>().Setup(Player.Wife.Perks, Player.Wife.Name); 
                woman.tag = "Perks Info";
                instances.Add(woman);

                w++;
            }

            if (Player.Inheritors.Count > 0)
            {
                foreach (var item in Player.Inheritors)
                {
                    GameObject child = Instantiate(Global.DB.ChildCharacterPrefabs[(int)item.Avatar], familyAnchor);
                    child.transform.localScale = new Vector3(0.25f, 0.25f, 0.25f);
                    child.transform.localPosition += familyAddVector * w + childAddVector;
                    child.GetComponentInChildren<ColorReplacerManager>().SetSkin(item.Skins);
                    child.GetComponent<MeshCutter>().CutMesh();
                    child.GetComponent<PerksInfo>().Setup(item.Perks, item.Name);
                    child.tag = "Perks Info";
                    instances.Add(child);
                    w++;
                }

            }

            // Cleared so later per-frame calls reuse the existing portraits until UpdateFamilyView
            // sets the flag again.
            redrawFamily = false;
        }
       

    }
    /// <summary>
    /// Scans the square of SettlementSize cells around the settlement's center, clamped to the
    /// grid: center x = 1 with size 3 on a 100-wide world scans x 0..4. Only cells whose object
    /// carries this settlement's ID are tinted, red when on and white when off, so other
    /// settlements' buildings inside the square are left alone.
    /// </summary>
    void HighlightSettlement(Settlement st, bool isOn)
    {
        if (st != null)
        {
            for (int z = Mathf.Clamp(st.Position.y - st.SettlementSize, 0, Global.WorldSize.y - 1); z <= Mathf.Clamp(st.Position.y + st.SettlementSize, 0, Global.WorldSize.y - 1); z++)
            {
                for (int x = Mathf.Clamp(st.Position.x - st.SettlementSize, 0, Global.WorldSize.x - 1); x <= Mathf.Clamp(st.Position.x + st.SettlementSize, 0, Global.WorldSize.x - 1); x++)
                {
                    if (Global.AddObjectGrid[x, z] != null && Global.AddObjectGrid[x, z].SettlementID == st.ID)
                    {
                        if (isOn)
                        {
                            Global.AddInstanceGrid[x, z].GetComponentInChildren<Renderer>().material.color = Color.red;
                        }
                        else
                        {
                            Global.AddInstanceGrid[x, z].GetComponentInChildren<Renderer>().material.color = Color.white;
                        }

                    }
                }
            }
        }
    }
    /// <summary>
    /// Reads lastPath, so Update has to compute the path before calling this. The turn count is the
    /// path length minus one because the first point is the player's own tile; a path of 6 points
    /// gives 5 turns and expenses of 5 × Player.Expenses, while a null path shows -1 for both.
    /// </summary>
    void RedrawSettlementInfo(Settlement st)
    {
        viewSettlementError.text = "";
        viewSettlementName.text = st.Name;
        viewSettlementName.ForceMeshUpdate();
        viewSettlementArchetype.text = Settlement.GetArchtype(st.Type);
        viewSettlementArchetype.ForceMeshUpdate();
        int turnsToGo = lastPath != null ? Mathf.Max(lastPath.Count - 1, 0) : -1;
        viewSettlementRoute.text = "Путь: " + turnsToGo + " ходов";
        viewSettlementRoute.color = Player.TurnsLeft >= turnsToGo ? Color.black : Color.red;
        // The error text depends on whether any heir exists to finish a route longer than the
        // turns left.
        if (Player.TurnsLeft < turnsToGo)
        {
            if(Player.Inheritors.Count == 0)
            {
                viewSettlementError.text = "У вас нет наследников, которые завершат этот маршрут!";
            }
            else
            {
                viewSettlementError.text = "До завершения маршрута, вам придется выбрать наследника!";
            }
        }
        viewSettlementRoute.ForceMeshUpdate();
        // With no path, expenses is -1; the money check below uses its absolute value, so it then
        // fires only when money is under 1. Because that check runs later, its message replaces
        // the turns message when both apply.
        int expenses = lastPath != null ? Mathf.Max(lastPath.Count - 1, 0) * Player.Expenses : -1;
        viewSettlementRouteExpenses.text = "Затраты в пути: " + Global.MoneyText(expenses);
        viewSettlementRouteExpenses.color = Player.PlayerEconomy.CurrentMoney >= expenses ? Color.black : Color.red;
        viewSettlementRouteExpenses.ForceMeshUpdate();
        if (Player.PlayerEconomy.CurrentMoney < Mathf.Abs(expenses))
        {
            viewSettlementError.text = "Не хватит денег на затраты в пути!";
        }
        viewSettlementWares.text = "";
        // Produced and purchased wares are listed only after the player has met the settlement.
        if(st.HasPlayerMet)
        {
            viewSettlementWares.text += "Производит:";
            foreach (var item in st.Economy.ProductSpecialities)
            {
                viewSettlementWares.text += "\n - " + Ware.GetWareName(item);
            }
            viewSettlementWares.text += "\nЗакупает:";
            foreach (var item in st.Economy.ProductPurchasing)
            {
                viewSettlementWares.text += "\n - " + Ware.GetWareName(item);
            }
        }
        else
        {
            viewSettlementWares.text = "Вы еще не посетили это место";
        }
        viewSettlementWares.ForceMeshUpdate();

        // The ForceMeshUpdate calls above make renderedWidth and renderedHeight reflect the new
        // text in this same frame. Width is the widest of the name, archetype, route and expenses
        // labels (at least 300) plus 50; height is the sum of all five labels plus 70, at least
        // 150.
        viewSettlementBack.rectTransform.sizeDelta = new Vector2(Mathf.Max(300, viewSettlementName.renderedWidth, viewSettlementArchetype.renderedWidth, viewSettlementRoute.renderedWidth, viewSettlementRouteExpenses.renderedWidth) + 50,
            Mathf.Max(150, viewSettlementName.renderedHeight + viewSettlementArchetype.renderedHeight + viewSettlementRoute.renderedHeight + viewSettlementRouteExpenses.renderedHeight + viewSettlementWares.renderedHeight + 70));
    }
    /// <summary>
    /// Refreshes the HUD one last time and closes this class's and the trade UI's tooltips before
    /// showing the loss panel with the given cause.
    /// </summary>
    public void ShowLossScreen(string cause)
    {
        RedrawWorldUI();
        CloseViewTab();
        Global.TradeUI.CloseAllViewTabs();
        lossScreen.SetActive(true);
        lossCauseLabel.text = cause;
    }
    public void CloseViewTab()
    {
        viewSettlementRect.gameObject.SetActive(false);
    }
    /// <summary>
    /// Lists one perk per line with no trailing newline, or a placeholder line when there are none;
    /// the background is at least 60 wide and 100 high, including padding.
    /// </summary>
    public void RedrawPerksView(PerksInfo perksInfo)
    {
        viewPerksName.text = perksInfo.GetName();
        viewPerksName.ForceMeshUpdate();
        List<MerchantPerk> perks = perksInfo.GetPerks();
        viewPerksText.text = "";
        if (perks.Count == 0)
        {
            viewPerksText.text = "Нет ни одной черты...";
        }
        for (int i = 0; i < perks.Count; i++)
        {
            viewPerksText.text += perks[i].TranslatePerk(true);
            viewPerksText.text += i < perks.Count - 1 ? "\n" : "";
        }
        viewPerksText.ForceMeshUpdate();

        viewPerksBack.rectTransform.sizeDelta = new Vector2(Mathf.Max(60, viewPerksName.renderedWidth, viewPerksText.renderedWidth) + 50,
     Mathf.Max(100, viewPerksName.renderedHeight + viewPerksText.renderedHeight + 70));
    }
    /// <summary>
    /// The perks tooltip and the helper panel are hidden at the start of every frame, so they stay
    /// visible only while the ray keeps hitting them; the settlement tooltip is instead closed only
    /// when the ray misses.
    /// </summary>
    private void Update()
    {
        viewPerksRect.gameObject.SetActive(false);
        helperRect.SetActive(false);
        if (Global.GameState == GameState.World)
        {
            RedrawWorldUI();
            RaycastHit hit;
            // The ray reaches 1500 units and only hits layers in layerMask.
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 1500, layerMask))
            {

                switch (hit.collider.tag)
                {
                    case "Helper":
                        helperRect.SetActive(true);
                        isHelped = true;
                        // Setting isHelped ends the blink loop after its current cycle, and the
                        // icon stays dimmed to 20% alpha.
                        helperIcon.color = new Color(1, 1, 1, 0.2f);
                        break;
                    case "Settlement":
                        // Converts the hit tile's world position to a grid cell by subtracting the
                        // pivot, dividing by the cube size and rounding x and z: with pivot 0 and
                        // cube size 2, position (10.1, 0, 6) becomes (5.05, 3) and then cell (5,
                        // 3).
                        Vector3 exactPos = (hit.collider.gameObject.transform.position - Global.WorldPivot) / Global.CubeSize;
                        Vector2Int pos = new Vector2Int(Mathf.RoundToInt(exactPos.x), Mathf.RoundToInt(exactPos.z));
                        int id = Global.AddObjectGrid[pos.x, pos.y].SettlementID;
                        Settlement settlementInfo = Global.Settlements.Find(x => x.ID == id);


                        // From here on the settlement's center is the target, so hovering any of
                        // its tiles yields the same path.
                        pos = settlementInfo.Position;

                        // A new Pathfinder over Global.PathfinderGrid runs only when the hovered
                        // target changes; otherwise the stored path is reused.
                        if (pos != lastPos)
                        {
                            lastPos = pos;
                            pathfinder = new Pathfinder(Global.PathfinderGrid);
                            lastPath = pathfinder.FindPath(Player.Position, pos);
                        }

                        // lastSettlement is cleared only when the ray misses, so the highlight,
                        // tooltip position and text are set up once per hover.
                        if (lastSettlement == null)
                        {
                            lastSettlement = settlementInfo;
                            HighlightSettlement(settlementInfo, true);
                            viewSettlementRect.gameObject.SetActive(true);
                            viewSettlementRect.position = Camera.main.WorldToScreenPoint(hit.collider.transform.position);
                            RedrawSettlementInfo(settlementInfo);
                        }

                        // Clicks are ignored while the piece is moving.
                        if (Input.GetMouseButtonDown(0) && !Global.PlayerDrawer.IsMoving())
                        {
                            // Travel starts only if the player isn't already at the target and a
                            // path exists. The path's first point is the player's own tile, so it
                            // is dropped before MovePath. Resetting lastPos makes the next hovered
                            // frame recompute the path from the new position.
                            if (lastSettlement != null && lastPath != null && Player.Position != lastPos && lastPath.Count > 0)
                            {
                                lastPath.RemoveAt(0);
                                Global.PlayerDrawer.MovePath(lastPath);
                                lastPos = Vector2Int.zero;
                            }
                            else
                            {
                                // The player already stands on the target, so a click instead asks
                                // the trade UI to enter the settlement.
                                if (lastPath != null && lastPath.Count > 0)
                                {
                                    Global.TradeUI.TryEnterSettlement();
                                }
                            }
                        }
                        break;
                    case "Perks Info":
                        viewPerksRect.gameObject.SetActive(true);
                        viewPerksRect.position = Camera.main.WorldToScreenPoint(hit.collider.transform.position);

                        RedrawPerksView(hit.collider.gameObject.GetComponent<PerksInfo>());

                        break;

                }



            }
            else if (lastSettlement != null)
            {
                // On a miss, all hover state is undone: lastPos is reset so the next hover finds a
                // fresh path, the tooltip is hidden and the highlight is removed.
                lastPos = Vector2Int.zero;
                viewSettlementRect.gameObject.SetActive(false);
                HighlightSettlement(lastSettlement, false);
                lastSettlement = null;
            }

            if (Input.GetKeyDown(KeyCode.Q))
            {
                Global.PlayerDrawer.StopMoving();
            }
        }
        // The speed keys sit outside the World check, so they change movement speed in any game
        // state.
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            Global.PlayerDrawer.ChangeSpeed(5);
        }

        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            Global.PlayerDrawer.ChangeSpeed(10);
        }

        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            Global.PlayerDrawer.ChangeSpeed(15);
        }
    }
}
