/*
 * Runs the in-settlement interface: it picks the building or item under the mouse each frame,
 * shows a sized tooltip for it, and opens the matching building screen on click. Only one building
 * screen is shown at a time, because every Open method first calls CloseAllBuildingUI, which also
 * destroys the objects spawned for the previous screen. The current settlement, found by the
 * player's position in TryEnterSettlement, is the shared state that the shop, quarter and bank
 * screens read from. Trading redraws one or both inventories from the Economy objects and rebuilds
 * only the clickable goods on the side that changed.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class TradeUI : MonoBehaviour
{
    [SerializeField] private GameObject tradeObjectUI;
    [SerializeField] private GameObject tradeUI;
    [SerializeField] private GameObject worldUI;
    [SerializeField] private GameObject worldObjectUI;
    [SerializeField] private GameObject settlementViewUI;
    [SerializeField] private GameObject settlementUI;

    [SerializeField] private GameObject quarterObjectUI;
    [SerializeField] private GameObject quarterUI;

    [SerializeField] private GameObject bankObjectUI;
    [SerializeField] private GameObject bankUI;

    [SerializeField] private GameObject barrackObjectUI;
    [SerializeField] private GameObject barrackUI;

    [SerializeField] private GameObject mansionObjectUI;
    [SerializeField] private GameObject mansionUI;

    [Space, Header("Trade Info")]

    [SerializeField] private RectTransform itemViewRect;
    [SerializeField] private Image itemViewBackground;

    [SerializeField] private TMP_Text itemViewName;
    [SerializeField] private TMP_Text itemViewArchtype;
    [SerializeField] private TMP_Text itemViewPrice;
    [SerializeField] private TMP_Text itemViewMaxCapacity;

    [SerializeField] private Image itemSellBackground;
    [SerializeField] private TMP_Text itemSellText;

    /// <summary>
    /// Background slots for the trader's goods; RedrawEconomy shows one slot per two inventory
    /// items, rounded up.
    /// </summary>
    [SerializeField] private List<GameObject> tradeBags;

    [Header("Settlement Info")]

    [SerializeField] private RectTransform buildingViewRect;
    [SerializeField] private Image buildingViewBackground;

    [SerializeField] private TMP_Text buildingViewName;
    [SerializeField] private TMP_Text buildingViewText;

    [SerializeField] private GameObject mansionBuildingGO;
    [SerializeField] private GameObject houseBuildingGO;

    [Header("Wife Info")]
    [SerializeField] private RectTransform wifeViewRect;
    [SerializeField] private Image wifeViewBackground;
    [SerializeField] private Image wifeViewPerksBackground;

    [SerializeField] private TMP_Text wifeViewName;

    [SerializeField] private GameObject wifeViewRequirementsPrefab;
    /// <summary>
    /// Local offset of the first requirement line in the wife tooltip; each later line is placed
    /// wifeViewRequirementsHeight lower.
    /// </summary>
    [SerializeField] private Vector3 wifeViewRequirementsAnchor;
    /// <summary>
    /// Vertical step between requirement lines, also used to grow the wife tooltip's height by one
    /// step per line.
    /// </summary>
    [SerializeField] private float wifeViewRequirementsHeight;

    [SerializeField] private TMP_Text wifeViewPerks;

    /// <summary>
    /// Centre point of the row of wife figures spawned in the quarter screen.
    /// </summary>
    [SerializeField] private Vector3 wifeSpawnAnchor;
    /// <summary>
    /// Offset between neighbouring wife figures; RedrawWives centres the row on wifeSpawnAnchor
    /// using this step.
    /// </summary>
    [SerializeField] private Vector3 wifeSpawnInterval;

    [SerializeField] private Encounter birthEncounter;

    [Header("Bank Info")]
    [SerializeField] private RectTransform loanViewRect;
    [SerializeField] private Image loanViewBackground;
    [SerializeField] private TMP_Text loanViewName;
    [SerializeField] private TMP_Text loanViewText;

    [Space]

    [SerializeField] private List<Transform> playerCells;
    /// <summary>
    /// Amount labels, matched by index to playerCells; a label is filled only for wares that can
    /// stack above one.
    /// </summary>
    [SerializeField] private List<TMP_Text> playerCellAmounts;

    [SerializeField] private List<Transform> traderCells;
    /// <summary>
    /// Amount labels, matched by index to traderCells.
    /// </summary>
    [SerializeField] private List<TMP_Text> traderCellAmounts;

    [Space]

    [SerializeField] private TMP_Text playerMoneyLabel;
    [SerializeField] private TMP_Text traderMoneyLabel;

    [Header("Settlement Map")]
    [SerializeField] private List<SettlementMap> settlementMaps;

    [Space, Header("Bank")]

    [SerializeField] private List<GameObject> loanButtons;

    [Space]

    [SerializeField] private LayerMask tradeLayer;


    /// <summary>
    /// Set by TryEnterSettlement and read by every screen while the player is inside; stays null if
    /// no settlement matches the player's position.
    /// </summary>
    private Settlement currentSettlement;
    /// <summary>
    /// Index into settlementMaps of the map that is shown, set by OpenSettlementMap and used again
    /// when entering and leaving.
    /// </summary>
    private int currentSettlementIndex;

    /// <summary>
    /// Objects spawned for a building screen, such as wife figures, and destroyed by ClearInstances
    /// when the screen or settlement closes.
    /// </summary>
    private List<GameObject> instances = new List<GameObject>();
    /// <summary>
    /// Clickable ware objects in the shop; ClearInstancesPlayered removes just one side of them
    /// after a trade.
    /// </summary>
    private List<GameObject> tradeInstances = new List<GameObject>();
    /// <summary>
    /// Requirement text lines in the wife tooltip, destroyed and rebuilt on each redraw so the
    /// lines do not pile up.
    /// </summary>
    private List<GameObject> viewTextInstances = new List<GameObject>();

    /// <summary>
    /// WifeInfo components of the figures now in the quarter, used by ChooseWife to set the ignored
    /// pose on the rejected ones.
    /// </summary>
    private List<WifeInfo> currentWives = new List<WifeInfo>();

    /// <summary>
    /// Wife figure hovered last; Update resets its pose every frame, so a hover pose lasts only
    /// while the mouse stays on it.
    /// </summary>
    private WifeInfo lastWife;

    /// <summary>
    /// Counts back from the end of Player.Inheritors while child wares are spawned; RedrawEconomy
    /// resets it to 1 before each pass.
    /// </summary>
    private int inheritorIndex;

    private void Awake()
    {
        // Registers this instance globally so that other components can call its public methods.
        Global.TradeUI = this;

        tradeObjectUI.gameObject.SetActive(false);
        tradeUI.gameObject.SetActive(false);

        settlementUI.gameObject.SetActive(false);

        quarterUI.gameObject.SetActive(false);
        quarterObjectUI.gameObject.SetActive(false);
    }

    public void CloseAllViewTabs()
    {
        itemViewRect.gameObject.SetActive(false);
        buildingViewRect.gameObject.SetActive(false);
        wifeViewRect.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides all four tooltips at the start of each frame so that only the one under the cursor
    /// this frame is shown again.
    /// </summary>
    private void Update()
    {
        itemViewRect.gameObject.SetActive(false);
        buildingViewRect.gameObject.SetActive(false);
        wifeViewRect.gameObject.SetActive(false);
        loanViewRect.gameObject.SetActive(false);

        if (lastWife != null)
        {
            lastWife.ResetPose();
        }

        // Raycasts from the mouse up to 1500 units against tradeLayer only, and only while in the
        // Settlement state; once StartLeaveSettlement sets the state to Menu, hovering and
        // clicking stop.
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Global.GameState == GameState.Settlement && Physics.Raycast(ray, out hit, 1500f, tradeLayer))
        {
            // The collider's tag chooses the behaviour, so spawned wares must carry the "Tradeble"
            // tag, which GetWarePrefab sets.
            switch (hit.collider.gameObject.tag)
            {
                case "Tradeble":
                    itemViewRect.gameObject.SetActive(true);
                    itemViewRect.position = Camera.main.WorldToScreenPoint(hit.collider.transform.position);

                    RedrawItemView(hit.collider.gameObject.GetComponent<Tradeble>().GetTradeInfo());

                    if (Input.GetMouseButtonDown(0))
                    {
                        bool isUpdatePlayerUI = false;
                        bool isUpdateTraderUI = false;

                        bool isPlayer = false;

                        // TryTrade reports which of the two panels changed and whether the clicked
                        // ware is the player's; when isPlayer is false, the two update flags refer
                        // to the opposite panels.
                        hit.collider.gameObject.GetComponent<Tradeble>().TryTrade(out isUpdatePlayerUI, out isUpdateTraderUI, out isPlayer);
                        Debug.Log("Is Player: " + isPlayer);
                        if (isUpdatePlayerUI)
                        {
                            // Destroys the ware objects of the changed side before RedrawEconomy
                            // respawns them; the same flag chosen by the isPlayer ternaries below
                            // decides both steps, so objects are never spawned twice.
                            ClearInstancesPlayered(tradeInstances, isPlayer);
                        }
                        if (isUpdateTraderUI)
                        {
                            ClearInstancesPlayered(tradeInstances, !isPlayer);
                        }
                        // Money and amount labels are always refreshed; ware objects are respawned
                        // only for a panel whose flag is set.
                        RedrawEconomy(Player.PlayerEconomy, currentSettlement.Economy, null, playerCells, playerCellAmounts, playerMoneyLabel, true, isPlayer ? isUpdatePlayerUI : isUpdateTraderUI);
                        RedrawEconomy(currentSettlement.Economy, Player.PlayerEconomy, tradeBags, traderCells, traderCellAmounts, traderMoneyLabel, false, isPlayer ? isUpdateTraderUI : isUpdatePlayerUI);
                    }
                    break;
                case "Market":
                    buildingViewRect.gameObject.SetActive(true);
                    buildingViewRect.position = Camera.main.WorldToScreenPoint(hit.collider.transform.position);

                    RedrawBuildingView(BuildingType.Market);

                    if (Input.GetMouseButtonDown(0))
                    {
                        OpenShop();
                    }
                    break;
                case "Quarter":
                    buildingViewRect.gameObject.SetActive(true);
                    buildingViewRect.position = Camera.main.WorldToScreenPoint(hit.collider.transform.position);

                    RedrawBuildingView(BuildingType.House);

                    // A click opens the quarter only when the player has no wife and the
                    // settlement still offers brides; MarryWife clears that list, so the quarter
                    // cannot open again here.
                    if (Player.Wife == null && currentSettlement.Wives.Count > 0 && Input.GetMouseButtonDown(0))
                    {
                        OpenHouses();
                    }
                    break;
                case "Bank":
                    buildingViewRect.gameObject.SetActive(true);
                    buildingViewRect.position = Camera.main.WorldToScreenPoint(hit.collider.transform.position);

                    RedrawBuildingView(BuildingType.Bank);

                    // The bank opens only if the settlement has loans; OpenBank shows one loan
                    // button per loan.
                    if (currentSettlement.Loans.Count > 0 && Input.GetMouseButtonDown(0))
                    {
                        OpenBank();
                    }
                    break;
                case "Barrack":
                    buildingViewRect.gameObject.SetActive(true);
                    buildingViewRect.position = Camera.main.WorldToScreenPoint(hit.collider.transform.position);

                    RedrawBuildingView(BuildingType.Barrack);

                    if (Input.GetMouseButtonDown(0))
                    {
                        OpenBarrack();
                    }
                    break;
                case "Mansion":
                    buildingViewRect.gameObject.SetActive(true);
                    buildingViewRect.position = Camera.main.WorldToScreenPoint(hit.collider.transform.position);

                    RedrawBuildingView(BuildingType.Mansion);

                    if (Input.GetMouseButtonDown(0))
                    {
                        OpenMansion();
                    }
                    break;
                case "Pier":
                    buildingViewRect.gameObject.SetActive(true);
                    buildingViewRect.position = Camera.main.WorldToScreenPoint(hit.collider.transform.position);

                    RedrawBuildingView(BuildingType.Pier);

                    if (Input.GetMouseButtonDown(0))
                    {
                        OpenPier();
                    }
                    break;
                case "Wife":
                    wifeViewRect.gameObject.SetActive(true);
                    // The wife tooltip places itself beside the figure inside RedrawWifeInfo,
                    // unlike the other tooltips, which are set to the hit point here.
                    RedrawWifeInfo(hit.collider.gameObject.GetComponent<WifeInfo>(), hit.collider.transform.position);
                    hit.collider.gameObject.GetComponent<WifeInfo>().ChangePose();
                    lastWife = hit.collider.gameObject.GetComponent<WifeInfo>();

                    // Clicks on a figure marked done, or on the bride already married, are
                    // ignored.
                    if (Input.GetMouseButtonDown(0) && !lastWife.IsDone && Player.Wife != lastWife.GetWife())
                    {
                        ChooseWife(hit.collider.gameObject.GetComponent<WifeInfo>());
                    }
                    break;
                case "Loan Chest":
                    LoanButton loan = hit.collider.gameObject.GetComponent<LoanButton>();
                    // A loan chest that is over gets no tooltip and takes no clicks.
                    if (!loan.IsOver)
                    {
                        loanViewRect.gameObject.SetActive(true);
                        loanViewRect.position = Camera.main.WorldToScreenPoint(hit.collider.transform.position);

                        RedrawLoanInfo(loan);

                        loan.Hover();
                        if (Input.GetMouseButtonDown(0))
                        {
                            loan.GetLoan();
                        }
                    }
                    break;
                default:
                    break;
            }
        }
    }

    private void RedrawLoanInfo(LoanButton loanInfo)
    {
        Loan loan = loanInfo.Loan;

        // The title depends on the loan type: a credit shows its per-turn payment below, and the
        // other type shows one final payment.
        loanViewName.text = loan.LoanType == LoanType.Credit ? "Кредит на " + loan.Interest.ToString() + "%" : "Займ на " + loan.Interest.ToString() + "%";
        loanViewName.ForceMeshUpdate();

        loanViewText.text = "";

        loanViewText.text += "Условия\n";
        loanViewText.text += " - Сумма: " + Global.MoneyText(loan.Amount) + "\n";
        loanViewText.text += " - Срок: " + loan.TimeDue.ToString() + " ходов\n";
        loanViewText.text += loan.LoanType == LoanType.Credit ?
            " - Оплата в ход: " + Global.MoneyText(loan.GetCreditExpences()) :
            " - Конечный платеж: " + Global.MoneyText(loan.GetPayAmount());

        loanViewText.ForceMeshUpdate();

        // The background fits the wider of the two texts plus 60 and their summed height plus 50,
        // with 50 as the minimum; for example, texts 200 and 240 wide give a width of 300.
        loanViewBackground.rectTransform.sizeDelta = new Vector2(Mathf.Max(50f, loanViewName.renderedWidth + 60f, loanViewText.renderedWidth + 60f), Mathf.Max(50f, loanViewName.renderedHeight + loanViewText.renderedHeight + 50f));
    }

    /// <summary>
    /// Marriage needs every requirement met and a free product slot for the wife ware; if either
    /// fails, an error sound plays and the decline pose is shown.
    /// </summary>
    private void ChooseWife(WifeInfo wifeInfo)
    {
        Wife wife = wifeInfo.GetWife();
        bool isCanMarry = true;

        // All requirements are checked without stopping early; one failure is enough to block the
        // marriage.
        for (int i = 0; i < wife.WifeRequirements.Count; i++)
        {
            if (!wife.CheckRequirement(wife.WifeRequirements[i]))
            {
                isCanMarry = false;
            }
        }

        // MarryWife puts the wife ware into the slot from FindEmptyIndexInProducts, so this check
        // must pass first.
        if (!Player.PlayerEconomy.HasEmptyInProducts())
        {
            isCanMarry = false;
        }

        if (isCanMarry)
        {
            wifeInfo.PoseSelect();
            foreach (var item in currentWives)
            {
                if (item.GetWife() != wife)
                {
                    item.PoseIgnored();
                }
            }
            Global.MusicBox.PlayAudio(AudioType.Kiss, AudioSourceType.Sounds2);
            MarryWife(wife);
        }
        else
        {
            Global.MusicBox.PlayAudio(AudioType.Error, AudioSourceType.Sounds2);
            wifeInfo.PoseDecline();
        }
    }

    /// <summary>
    /// Runs the requirements' actions, stores a clone of the bride as Player.Wife, adds the wife
    /// ware to the player's goods, sets up birth encounters and lowers Player.Expenses by one.
    /// </summary>
    private void MarryWife(Wife wife)
    {
        wife.ExecuteRequirementsActions();

        Player.Wife = (Wife)wife.Clone();

        // Такое лучше держать в данжоне, но так проще
        currentSettlement.Wives.Clear();

        Player.PlayerEconomy.Products[Player.PlayerEconomy.FindEmptyIndexInProducts(false)] = Ware.GetWare(ProductType.Wife, 1);

        Global.EncounterManager.SetBirthEncounters();

        Player.Expenses--;

        Debug.Log("Женился на " + Player.Wife.Name);

        Global.GameUI.UpdateFamilyView();
    }

    /// <summary>
    /// Rebuilds the wife tooltip from scratch on every frame of hover: name with rarity, a perks
    /// box, and one line per requirement coloured by whether it is met now.
    /// </summary>
    private void RedrawWifeInfo(WifeInfo wifeInfo, Vector3 rectPos)
    {
        Wife wife = wifeInfo.GetWife();

        if (!wifeInfo.IsDone)
        {
            // Requirement lines from the previous frame are destroyed first; without this, one new
            // set would be added every frame.
            foreach (var item in viewTextInstances)
            {
                Destroy(item);
            }
            viewTextInstances.Clear();

            wifeViewName.text = wife.Name + " (" + wife.GetRarityText() + ")";
            wifeViewName.ForceMeshUpdate();

            wifeViewPerksBackground.gameObject.SetActive(true);
            wifeViewPerks.text = "";

            if (wife.Perks.Count > 0)
            {
                for (int i = 0; i < wife.Perks.Count; i++)
                {
                    wifeViewPerks.text += wife.Perks[i].TranslatePerk(true);
                    wifeViewPerks.text += i != wife.Perks.Count - 1 ? "\n" : "";
                }
            }
            else
            {
                wifeViewPerks.text = "У этой невесты нет\nособенностей...";
            }

            wifeViewPerks.ForceMeshUpdate();
            // The perks box is at least 150 by 100 and otherwise fits the text plus 55 across and
            // 75 down.
            wifeViewPerksBackground.rectTransform.sizeDelta = new Vector2(Mathf.Max(150f, wifeViewPerks.renderedWidth + 55f), Mathf.Max(100f, wifeViewPerks.renderedHeight + 75f));


            float maxRequirementWidth = 0f;
            for (int i = 0; i < wife.WifeRequirements.Count; i++)
            {
                GameObject instance = Instantiate(wifeViewRequirementsPrefab, wifeViewBackground.rectTransform);
                RectTransform instanceRect = instance.GetComponent<RectTransform>();
                instanceRect.localPosition += wifeViewRequirementsAnchor + new Vector3(0f, -i * wifeViewRequirementsHeight, 0f);

                TMP_Text text = instance.GetComponent<TMP_Text>();
                text.text = wife.TranslateRequirements(i);
                text.color = wife.CheckRequirement(wife.WifeRequirements[i]) ? Color.green : Color.red;
                text.text += i != wife.WifeRequirements.Count - 1 ? "\n" : "";
                text.ForceMeshUpdate();
                maxRequirementWidth = Mathf.Max(maxRequirementWidth, text.renderedWidth);

                viewTextInstances.Add(instance);
            }

            // With no requirements, one grey placeholder line is used, so the height formula below
            // still counts one line.
            if (wife.WifeRequirements.Count == 0)
            {
                GameObject instance = Instantiate(wifeViewRequirementsPrefab, wifeViewBackground.rectTransform);
                RectTransform instanceRect = instance.GetComponent<RectTransform>();
                instanceRect.localPosition += wifeViewRequirementsAnchor;

                TMP_Text text = instance.GetComponent<TMP_Text>();
                text.text = "Эта невеста готова на все...";
                text.color = Color.grey;
                text.ForceMeshUpdate();
                maxRequirementWidth = Mathf.Max(maxRequirementWidth, text.renderedWidth);

                viewTextInstances.Add(instance);
            }
            // Width fits the name or the widest requirement plus 50, with a minimum of 150; height
            // is 110 plus one step per line, with a minimum of 100.
            wifeViewBackground.rectTransform.sizeDelta = new Vector2(Mathf.Max(150f, wifeViewName.renderedWidth + 50f, maxRequirementWidth + 50f), Mathf.Max(100f, 110f + viewTextInstances.Count * wifeViewRequirementsHeight));


            // Moves the tooltip left of the figure by half the combined width of both boxes plus
            // 5, and up by half the main box height, so it does not cover the hovered figure.
            wifeViewRect.position = Camera.main.WorldToScreenPoint(rectPos) - new Vector3(wifeViewBackground.rectTransform.sizeDelta.x + wifeViewPerksBackground.rectTransform.sizeDelta.x + 5f, -wifeViewBackground.rectTransform.sizeDelta.y, 0f) / 2f;
        }
        else
        {
            // A figure marked done gets no tooltip, which overrides the activation done in Update.
            wifeViewRect.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Fills the building tooltip's title and body for the given type, then sizes its background to
    /// the rendered text.
    /// </summary>
    private void RedrawBuildingView(BuildingType type)
    {
        buildingViewText.text = "";

        switch (type)
        {
            case BuildingType.House:
                buildingViewName.text = "Квартал";

                if (Player.Wife != null)
                {
                    buildingViewText.text = "У вас уже есть верная жена!";
                }
                else
                {
                    buildingViewText.text = currentSettlement.Wives.Count > 0 ? "Потенциальных невест: " + currentSettlement.Wives.Count.ToString() : "Не нашлось потенциальных невест...";
                }
                break;
            case BuildingType.Market:
                buildingViewName.text = "Рынок";

                // Lists each product type once: subProducts records the types already written and
                // empty (null) slots are skipped.
                if (currentSettlement.Economy.Products.Length > 0)
                {
                    buildingViewText.text += "В продаже:";
                    List<ProductType> subProducts = new List<ProductType>();
                    for (int i = 0; i < currentSettlement.Economy.Products.Length; i++)
                    {
                        if (currentSettlement.Economy.Products[i] != null && !subProducts.Contains(currentSettlement.Economy.Products[i].Type))
                        {
                            buildingViewText.text += "\n" + Ware.GetWareName(currentSettlement.Economy.Products[i].Type);
                            subProducts.Add(currentSettlement.Economy.Products[i].Type);
                        }
                    }
                }
                break;
            case BuildingType.Bank:
                buildingViewName.text = "Банк";

                buildingViewText.text = currentSettlement.Loans.Count > 0 ? "Доступных кредитов и займов: " + currentSettlement.Loans.Count.ToString() : "Сегодня для вас нет кредитов...";
                break;
            case BuildingType.Mansion:
                buildingViewName.text = "Поместье";

                buildingViewText.text = "Дом вашей мечты...";

                break;
            case BuildingType.Barrack:
                buildingViewName.text = "Барак";

                buildingViewText.text = "Охрана для вашего экипажа";
                break;
            case BuildingType.Pier:
                buildingViewName.text = "Причал";

                buildingViewText.text = "Путешествие по морям";
                break;
            default:
                break;
        }
        buildingViewName.ForceMeshUpdate();
        buildingViewText.ForceMeshUpdate();

        // At least 100 by 85; otherwise the wider text plus 55 across and both heights plus 60
        // down.
        buildingViewBackground.rectTransform.sizeDelta = new Vector2(Mathf.Max(100f, buildingViewName.renderedWidth + 55f, buildingViewText.renderedWidth + 55f), Mathf.Max(85f, buildingViewName.renderedHeight + buildingViewText.renderedHeight + 60f));
    }

    /// <summary>
    /// Fills the ware tooltip. A ware the player owns shows a sale price, and a trader's ware shows
    /// a purchase price.
    /// </summary>
    private void RedrawItemView(TradeInfo info)
    {
        itemViewName.text = info.Name;
        itemViewName.ForceMeshUpdate();

        itemViewArchtype.text = info.Archtype;
        itemViewArchtype.ForceMeshUpdate();

        if (info.IsTradeble)
        {
            itemViewPrice.text = info.IsPlayer ? ("Цена продажи: " + Global.MoneyText(info.FinalPrice)) : ("Цена покупки: " + Global.MoneyText(info.FinalPrice));

            // The price turns red only for a purchase the player cannot afford; for example, a
            // price of 120 against 100 money.
            if (!info.IsPlayer && info.FinalPrice > Player.PlayerEconomy.CurrentMoney)
            {
                itemViewPrice.color = Color.red;
            }
            else
            {
                itemViewPrice.color = Color.black;
            }
        }
        else
        {
            // An untradeable ware shows a fixed label, and its price colour keeps whatever was set
            // last.
            itemViewPrice.text = "Бесценно";
        }
        itemViewPrice.ForceMeshUpdate();

        itemViewMaxCapacity.text = "";
        itemViewMaxCapacity.ForceMeshUpdate();

        // The 55 padding is added after taking the largest width, so the minimum width here is
        // 155, not 100.
        itemViewBackground.rectTransform.sizeDelta = new Vector2(Mathf.Max(100f, itemViewName.renderedWidth, itemViewArchtype.renderedWidth, itemViewPrice.renderedWidth, itemViewMaxCapacity.renderedWidth) + 55f, Mathf.Max(120f, itemViewName.renderedHeight + itemViewArchtype.renderedHeight + itemViewPrice.renderedHeight + itemViewMaxCapacity.renderedHeight + 50f));

        if (info.IsTradeble)
        {
            itemSellText.text = info.IsPlayer ? "ЛКМ - Продать" : "ЛКМ - Купить";
        }
        else
        {
            itemSellText.text = "";
        }
        itemSellText.ForceMeshUpdate();

        // The click hint's box is a fixed 80 high and 50 wider than its text, so with no text it
        // shrinks to 50.
        itemSellBackground.rectTransform.sizeDelta = new Vector2(itemSellText.renderedWidth + 50f, 80f);
    }

    #region Invokers
    /// <summary>
    /// Does nothing if no settlement lies at the player's position. The map index has to be set by
    /// TrueOpenSettlement before settlementMaps is indexed with it.
    /// </summary>
    public void TryEnterSettlement()
    {
        currentSettlement = Global.Settlements.Find(x => x.Position == Player.Position);

        if (currentSettlement != null)
        {
            Global.MusicBox.PlayAudio(AudioType.EnterSettlement, AudioSourceType.Sounds);

            TrueOpenSettlement();

            settlementMaps[currentSettlementIndex].EnterSettlement();

            currentSettlement.MetSettlement();
        }
    }

    /// <summary>
    /// Destroys spawned figures and wares and hides every settlement, building and world panel, so
    /// each Open method starts from a blank view.
    /// </summary>
    public void CloseAllBuildingUI()
    {
        ClearInstances(instances);
        ClearInstances(tradeInstances);

        CloseSettlementMaps();

        settlementUI.gameObject.SetActive(false);
        settlementViewUI.gameObject.SetActive(false);

        tradeObjectUI.gameObject.SetActive(false);
        tradeUI.gameObject.SetActive(false);

        worldUI.gameObject.SetActive(false);
        worldObjectUI.gameObject.SetActive(false);
        settlementViewUI.gameObject.SetActive(false);

        quarterObjectUI.SetActive(false);
        quarterUI.gameObject.SetActive(false);

        bankObjectUI.SetActive(false);
        bankUI.gameObject.SetActive(false);

        barrackObjectUI.SetActive(false);
        barrackUI.gameObject.SetActive(false);

        mansionObjectUI.SetActive(false);
        mansionUI.gameObject.SetActive(false);
    }

    public void OpenSettlement()
    {
        Global.MusicBox.PlayAudio(AudioType.Click, AudioSourceType.Sounds);
        TrueOpenSettlement();
    }

    /// <summary>
    /// Returns to the settlement map from a building screen; OpenSettlement adds a click sound, and
    /// TryEnterSettlement uses this without one.
    /// </summary>
    private void TrueOpenSettlement()
    {
        CloseAllBuildingUI();
        OpenSettlementMap(out currentSettlementIndex);
        settlementUI.gameObject.SetActive(true);
    }

    private void CloseSettlementMaps()
    {
        foreach (var item in settlementMaps)
        {
            item.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the map for the settlement's type and reports its index: Village 0, City 1, Mine 2,
    /// Stronghold 3, Port 4. Other types leave index 0 and show no map.
    /// </summary>
    private void OpenSettlementMap(out int index)
    {
        index = 0;

        CloseSettlementMaps();

        switch (currentSettlement.Type)
        {
            case TileType.Village:
                index = 0;
                settlementMaps[0].gameObject.SetActive(true);
                break;
            case TileType.City:
                index = 1;
                settlementMaps[1].gameObject.SetActive(true);

                // Only cities switch between the mansion and the plain house building, based on
                // whether the settlement has a mansion.
                mansionBuildingGO.SetActive(currentSettlement.HasMansion);
                houseBuildingGO.SetActive(!currentSettlement.HasMansion);
                break;
            case TileType.Mine:
                index = 2;
                settlementMaps[2].gameObject.SetActive(true);
                break;
            case TileType.Stronghold:
                index = 3;
                settlementMaps[3].gameObject.SetActive(true);
                break;
            case TileType.Port:
                index = 4;
                settlementMaps[4].gameObject.SetActive(true);
                break;
            case TileType.Trees:
                break;
            case TileType.Road:
            default:
                break;
        }
    }

    /// <summary>
    /// Spawns ware objects for both sides on opening; after that, trades respawn only the side that
    /// changed.
    /// </summary>
    private void OpenShop()
    {
        CloseAllBuildingUI();

        tradeUI.gameObject.SetActive(true);
        tradeObjectUI.gameObject.SetActive(true);

        RedrawEconomy(Player.PlayerEconomy, currentSettlement.Economy, null, playerCells, playerCellAmounts, playerMoneyLabel, true, true);
        RedrawEconomy(currentSettlement.Economy, Player.PlayerEconomy, tradeBags, traderCells, traderCellAmounts, traderMoneyLabel, false, true);
    }

    private void OpenHouses()
    {
        CloseAllBuildingUI();

        quarterObjectUI.SetActive(true);
        quarterUI.gameObject.SetActive(true);

        RedrawWives();
    }

    /// <summary>
    /// Spawns one figure per bride in the quarter, centred on wifeSpawnAnchor; figures go into
    /// instances so that closing the screen destroys them.
    /// </summary>
    private void RedrawWives()
    {
        currentWives.Clear();

        for (int i = 0; i < currentSettlement.Wives.Count; i++)
        {
            GameObject wifeInst = Instantiate(Global.DB.FemaleCharacterPrefabs[(int)currentSettlement.Wives[i].Avatar], quarterObjectUI.transform);
            // The offset for figure i is anchor + interval × (i − count/2 + 0.5); for 3 brides
            // this gives −1, 0 and +1 steps, and for 2 brides −0.5 and +0.5.
            wifeInst.transform.localPosition += wifeSpawnAnchor + wifeSpawnInterval * i - currentSettlement.Wives.Count / 2f * wifeSpawnInterval + wifeSpawnInterval * 0.5f;

            wifeInst.GetComponent<WifeInfo>().Setup(currentSettlement.Wives[i]);
            wifeInst.GetComponentInChildren<ColorReplacerManager>().SetSkin(currentSettlement.Wives[i].Skins);

            // Only the yaw is kept, relative to the camera, so each figure turns toward the camera
            // while staying upright.
            Vector3 lookRot = Quaternion.LookRotation(wifeInst.transform.position - Camera.main.transform.position, Camera.main.transform.up).eulerAngles;
            wifeInst.transform.localRotation = Quaternion.Euler(0f, lookRot.y - Camera.main.transform.eulerAngles.y, 0f);

            instances.Add(wifeInst);
            currentWives.Add(wifeInst.GetComponent<WifeInfo>());
        }
    }

    private void OpenBank()
    {
        CloseAllBuildingUI();

        bankObjectUI.SetActive(true);
        bankUI.gameObject.SetActive(true);

        // All buttons are hidden first so that none stay visible from a settlement with more
        // loans; loanButtons must hold at least as many entries as there are loans.
        foreach (var item in loanButtons)
        {
            item.SetActive(false);
        }

        for (int i = 0; i < currentSettlement.Loans.Count; i++)
        {
            Loan loan = currentSettlement.Loans[i];
            loanButtons[i].SetActive(true);
            loanButtons[i].GetComponent<LoanButton>().Setup(currentSettlement, loan);
        }
    }

    private void OpenBarrack()
    {
        CloseAllBuildingUI();

        barrackUI.SetActive(true);
        barrackObjectUI.SetActive(true);
    }

    private void OpenMansion()
    {
        CloseAllBuildingUI();

        mansionUI.SetActive(true);
        mansionObjectUI.SetActive(true);
    }

    private void OpenPier()
    {

    }


    /// <summary>
    /// Works only in the Settlement state. Setting the state to Menu stops Update's hover handling
    /// while the map plays its leave step; LeaveSettlement then brings back the world UI and sets
    /// World.
    /// </summary>
    public void StartLeaveSettlement()
    {
        if (Global.GameState == GameState.Settlement)
        {
            Global.MusicBox.PlayAudio(AudioType.LeaveSettlement, AudioSourceType.Sounds);

            ClearInstances(instances);

            settlementMaps[currentSettlementIndex].LeaveSettlement();

            Global.GameState = GameState.Menu;
        }
    }

    public void LeaveSettlement()
    {
        worldUI.gameObject.SetActive(true);
        worldObjectUI.gameObject.SetActive(true);

        settlementUI.gameObject.SetActive(false);

        Global.GameState = GameState.World;
    }

    #endregion

    #region Redraw&Clear

    private void ClearInstances(List<GameObject> insts)
    {
        foreach (var item in insts)
        {
            Destroy(item);
        }

        insts.Clear();
    }

    /// <summary>
    /// Removes the ware objects whose selling economy is or is not the player's, as isPlayer says.
    /// The index goes back one after each removal so the next item, which shifts into the slot, is
    /// not skipped.
    /// </summary>
    private void ClearInstancesPlayered(List<GameObject> insts, bool isPlayer)
    {
        for (int i = 0; i < insts.Count; i++)
        {
            if (insts[i].GetComponent<Tradeble>().SellEconomy.IsPlayer == isPlayer)
            {
                Destroy(insts[i]);
                insts.RemoveAt(i);
                i--;
            }
        }
    }

    /// <summary>
    /// Draws one side of the shop: trade-bag backgrounds, money, per-cell amounts and, if
    /// isRedrawObjects is set, new clickable ware objects wired to sell from sellEconomy to
    /// buyEconomy.
    /// </summary>
    private void RedrawEconomy(Economy sellEconomy, Economy buyEconomy, List<GameObject> tradeBgs, List<Transform> cells, List<TMP_Text> cellAmounts, TMP_Text moneyLabel, bool isPlayer, bool isRedrawObjects)
    {
        if (tradeBgs != null)
        {
            for (int i = 0; i < tradeBgs.Count; i++)
            {
                // One bag per two items, rounded up: 5 items give ceil(2.5) = 3 bags, indices 0 to
                // 2.
                if (Mathf.CeilToInt(sellEconomy.InventoryAmount / 2f) > i)
                {
                    tradeBgs[i].gameObject.SetActive(true);
                }
                else
                {
                    tradeBgs[i].gameObject.SetActive(false);
                }
            }
        }

        // Child wares take inheritors from the end of the list, so this restarts at the newest
        // inheritor on each redraw.
        inheritorIndex = 1;

        moneyLabel.text = Global.MoneyText(sellEconomy.CurrentMoney);
        for (int i = 0; i < cells.Count; i++)
        {
            GameObject inst = null;

            cells[i].gameObject.SetActive(true);

            // Cells past the end of the product array are hidden; cells inside it but holding null
            // stay visible and empty.
            if (i < sellEconomy.Products.Length && sellEconomy.Products[i] != null)
            {
                if(isRedrawObjects)
                {
                    inst = GetWarePrefab(sellEconomy.Products[i], cells[i]);
                }

                if (sellEconomy.Products[i].MaxCapacity > 1)
                {
                    cellAmounts[i].text = sellEconomy.Products[i].CurrentCapacity.ToString();
                }
                else
                {
                    cellAmounts[i].text = "";
                }

                if (isRedrawObjects)
                {
                    // The last argument is whether the ware stacks, the same test that decides
                    // whether the amount label is shown.
                    inst.GetComponent<Tradeble>().Setup(sellEconomy.Products[i], sellEconomy, buyEconomy, isPlayer, (sellEconomy.Products[i].MaxCapacity > 1));
                    tradeInstances.Add(inst);
                }
            }
            else
            {
                if (i >= sellEconomy.Products.Length)
                {
                    cells[i].gameObject.SetActive(false);
                }

                cellAmounts[i].text = "";
            }
        }
    }

    /// <summary>
    /// Spawns the 3D object for a ware. Wife and child wares use character prefabs from the
    /// player's family, and any other type uses the ware prefab found by its type value.
    /// </summary>
    private GameObject GetWarePrefab(Ware ware, Transform parent)
    {
        GameObject prefab;
        switch (ware.Type)
        {
            case ProductType.Wife:
                prefab = Global.DB.FemaleCharacterPrefabs[(int)Player.Wife.Avatar];
                break;
            case ProductType.Child:
                Debug.Log("Child I: " + (Player.Inheritors.Count - inheritorIndex));
                // Takes inheritor Count − inheritorIndex; with 3 inheritors, the first child cell
                // gets index 2, the next index 1, then index 0.
                prefab = Global.DB.ChildCharacterPrefabs[(int)Player.Inheritors[Player.Inheritors.Count - inheritorIndex].Avatar];
                break;
            default:
                prefab = Global.DB.WarePrefabs[(int)ware.Type];
                break;
        }

        GameObject inst = Instantiate(prefab, parent);
        switch (ware.Type)
        {
            case ProductType.Wife:
                // Character prefabs are scaled by 50, laid flat by a 90-degree X rotation and
                // moved 73 units back along local Z to sit in the shop cell.
                inst.transform.localScale = new Vector3(50f, 50f, 50f);
                inst.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
                inst.transform.localPosition += new Vector3(0f, 0f, -73f);

                inst.GetComponent<WifeInfo>().Setup(Player.Wife);
                inst.GetComponentInChildren<ColorReplacerManager>().SetSkin(Player.Wife.Skins);
                break;
            case ProductType.Child:
                inst.transform.localScale = new Vector3(50f, 50f, 50f);
                inst.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
                inst.transform.localPosition += new Vector3(0f, 0f, -73f);

                inst.GetComponentInChildren<ColorReplacerManager>().SetSkin(Player.Inheritors[Player.Inheritors.Count - inheritorIndex].Skins);
                // Moves on to the next older inheritor for the next child ware in this redraw.
                inheritorIndex++;
                break;
            default:
                break;
        }
        // The tag is what Update's raycast switch checks to treat the object as a tradeable ware.
        inst.tag = "Tradeble";

        return inst;
    }
    #endregion
}
