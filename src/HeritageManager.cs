/*
 * Runs the heritage screen, where the player picks a main heir. StartHeritage clears objects from
 * any earlier run, hides the encounter and world UI, spawns one character per Player.Inheritors
 * entry in a centered row, and starts DrawPerks to pop each heir's perks above them. While
 * isHeritageOver is false, Update raycasts from the mouse, shows a tooltip with the hovered heir's
 * share and poses that heir. A click calls ChooseInheritor, which poses everyone and runs Heritate
 * to hand the fortune over after a pause. Only then does the exit button unlock, and ExitHeritage
 * leads into the end encounter.
 */
using System.Collections;
using System.Collections.Generic;
using System.Timers;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HeritageManager : MonoBehaviour
{

    #region Variables

    [SerializeField]
    private GameObject heritageUI;
    [SerializeField]
    private GameObject heritageObjectsUI;
    [SerializeField]
    private GameObject encounterUI;
    [SerializeField]
    private GameObject worldUI;
    [SerializeField]
    private GameObject worldUIObjects;

    [Header("Inheritor View")]

    [SerializeField]
    private RectTransform heritageViewRect;
    [SerializeField]
    private Image heritageViewBack;
    [SerializeField]
    private TMP_Text heritageViewName;
    [SerializeField]
    private TMP_Text heritageViewText;

    [Space]

    [SerializeField]
    private Button exitButton;

    [SerializeField]
    private GameObject perkTextPrefab;

    [SerializeField]
    private Transform inheritorsSpawnAnchor;
    [SerializeField]
    private float inheritorsSpawnSpace;

    [Space]

    [SerializeField]
    private float perkPopTime;
    [SerializeField]
    private float heritagePause;
    [SerializeField]
    private float perkHeight;

    [SerializeField]
    private LayerMask heritageLayer;

    /// <summary>
    /// Holds the spawned heir characters first, in Player.Inheritors order, followed by perk
    /// labels; DrawPerks relies on this order to find heir i at index i.
    /// </summary>
    private List<GameObject> instances = new List<GameObject>();
    /// <summary>
    /// InheritorInfo of each spawned heir, used by ChooseInheritor to pose every heir that was not
    /// chosen.
    /// </summary>
    private List<InheritorInfo> currentInheritors = new List<InheritorInfo>();

    /// <summary>
    /// Set by Heritate once a choice is made; while it is true, Update ignores hover and clicks.
    /// </summary>
    private bool isHeritageOver;
    /// <summary>
    /// Heir hovered in the latest frame; its pose is reset at the start of the next Update, and
    /// Heritate reads it for the transfer.
    /// </summary>
    private InheritorInfo lastInheritor;


    #endregion


    private void Awake() {

        Global.HeritageManager = this;
    }

    /// <summary>
    /// Destroys characters and perk labels from an earlier heritage screen, so a new run starts
    /// empty.
    /// </summary>
    private void ClearInstances()
    {
        foreach (GameObject instance in instances)
        {
            Destroy(instance);
        }

        instances.Clear();
        currentInheritors.Clear();
    }

    private void Update() {

        // Hidden every frame and shown again only while a heir is under the cursor, so the tooltip
        // disappears as soon as the mouse leaves.
        heritageViewRect.gameObject.SetActive(false);

        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        if (!isHeritageOver)
        {
            // The pose is reset before the raycast; a heir that is still hovered gets ChangePose
            // again below, so only the hovered heir keeps the changed pose.
            if (lastInheritor != null)
                lastInheritor.ResetPose();

            if (Physics.Raycast(ray, out RaycastHit hit, 1500, heritageLayer))
            {
                if (hit.collider.tag == "Inheritor")
                {
                    heritageViewRect.gameObject.SetActive(true);
                    // The tooltip is anchored at the screen projection of the hovered heir's
                    // position.
                    heritageViewRect.position = Camera.main.WorldToScreenPoint(hit.collider.transform.position);

                    RedrawInheritageView(hit.collider.gameObject.GetComponent<InheritorInfo>().Inheritor);
                    hit.collider.gameObject.GetComponent<InheritorInfo>().ChangePose();

                    lastInheritor = hit.collider.gameObject.GetComponent<InheritorInfo>();

                    // A click counts only on a hovered heir, and ChooseInheritor receives the heir
                    // just stored in lastInheritor.
                    if (Input.GetMouseButtonDown(0))
                        ChooseInheritor(lastInheritor);
                }
            }
        }
    }

    /// <summary>
    /// Share multipliers indexed by Inheritor.Love, so Love must lie in 0..9.
    /// </summary>
    private readonly List<float> percentages = new List<float> { 0.1f, 0.2f, 0.4f, 0.6f, 0.8f, 1, 1.25f, 1.5f, 1.75f, 2 };

    /// <summary>
    /// Returns the share of the fortune as a whole percent. A good BestInheritor perk always gives
    /// 100.
    /// </summary>
    private int GetHeritagePercentage(Inheritor heir)
    {
        if (heir.Perks.Find(x => x.IsGoodPerk && x.PerkIndex == (int)MerchantGoodPerk.BestInheritor) != null)
            return 100;
        else
            return Mathf.Clamp(Mathf.RoundToInt(90.0f / Player.Inheritors.Count * percentages[heir.Love]), 50, 100);
    }

    private void RedrawInheritageView(Inheritor heir)
    {
        heritageViewName.text = heir.Name;
        // Forces TextMeshPro to lay out the text now, so renderedWidth and renderedHeight below
        // reflect the new text.
        heritageViewName.ForceMeshUpdate();

        int percentage = GetHeritagePercentage(heir);

        heritageViewText.text = "Как главный наследник:\n- Получит " + percentage.ToString() + "% от родительского состояния";

        heritageViewText.ForceMeshUpdate();

        // The background fits the wider text plus 40 px, and both text heights plus 40, but is
        // never smaller than 100 by 60.
        heritageViewBack.rectTransform.sizeDelta = new Vector2(
            Mathf.Max(100, heritageViewName.renderedWidth + 40, heritageViewText.renderedWidth + 40),
            Mathf.Max(60, heritageViewName.renderedHeight + heritageViewText.renderedHeight + 40)
            );
    }

    public void StartHeritage()
    {
        Global.MusicBox.PlayAudio(AudioType.Heritage, AudioSourceType.Sounds2);
        isHeritageOver = false;

        ClearInstances();

        heritageUI.SetActive(true);
        heritageObjectsUI.SetActive(true);

        encounterUI.SetActive(false);
        exitButton.interactable = false;
        exitButton.GetComponentInChildren<TMP_Text>().enabled = false;

        if (worldUI.activeInHierarchy)
        {
            worldUI.SetActive(false);
            worldUIObjects.SetActive(false);
        }

        for (int i = 0; i < Player.Inheritors.Count; i++)
        {
            GameObject instance = Instantiate(Global.DB.ChildCharacterPrefabs[(int)Player.Inheritors[i].Avatar], inheritorsSpawnAnchor);
            // Spreads heirs evenly across inheritorsSpawnSpace, centered on the anchor: with 3
            // heirs and a space of 30, the step is 10 and the offsets are -10, 0 and 10.
            instance.transform.localPosition += new Vector3((i - Player.Inheritors.Count / 2.0f) * (inheritorsSpawnSpace / Player.Inheritors.Count) + inheritorsSpawnSpace / Player.Inheritors.Count / 2.0f, 0, 0);

            instance.transform.localScale = new Vector3(10, 10, 10);
            instances.Add(instance);

            instance.GetComponent<InheritorInfo>().Setup(Player.Inheritors[i]);

            // Update's raycast checks this tag, so heritageLayer objects without it are ignored.
            instance.tag = "Inheritor";

            instance.GetComponentInChildren<ColorReplacerManager>().SetSkin(Player.Inheritors[i].Skins);
            currentInheritors.Add(instance.GetComponent<InheritorInfo>());
        }

        StartCoroutine(DrawPerks());
    }

    private IEnumerator DrawPerks()
    {
        for (int i = 0; i < Player.Inheritors.Count; i++)
        {
            Inheritor inheritor = Player.Inheritors[i];

            for (int j = 0; j < inheritor.Perks.Count; j++)
            {
                // Waits perkPopTime before each perk, so labels appear one at a time, heir by
                // heir.
                yield return new WaitForSeconds(perkPopTime);

                Global.MusicBox.PlayAudio(AudioType.PerkShow, AudioSourceType.Sounds);

                GameObject instance = Instantiate(perkTextPrefab, heritageUI.transform);

                instance.GetComponent<TMP_Text>().fontSize = 30;

                // The label sits 600 px above the heir's screen position, and each further perk is
                // placed perkHeight higher.
                instance.GetComponent<RectTransform>().position = (Vector2)Camera.main.WorldToScreenPoint(instances[i].transform.position) +
                    new Vector2(0, 600 + j * perkHeight);

                instance.GetComponent<TMP_Text>().text = inheritor.Perks[j].TranslatePerk(true);
                instance.GetComponent<TextEffect>().Pop();

                // Added to instances so ClearInstances removes it next time; heir indices stay
                // valid because labels come after the heirs.
                instances.Add(instance);
            }
        }
    }
    
    /// <summary>
    /// Unlocks the exit button, which Heritate calls only after the transfer is done.
    /// </summary>
    public void HeritageOver()
    {
        exitButton.interactable = true;
        exitButton.GetComponentInChildren<TMP_Text>().enabled = true;
    }

    /// <summary>
    /// Hides the heritage screen, brings back the encounter UI, starts the end encounter and
    /// refreshes the family view.
    /// </summary>
    public void ExitHeritage()
    {
        Global.MusicBox.PlayAudio(AudioType.Click, AudioSourceType.Sounds);

        heritageUI.SetActive(false);
        heritageObjectsUI.SetActive(false);
        encounterUI.SetActive(true);

        // Encounter have fun

        Global.EncounterManager.StartEndEncounter();

        // Updating world ui

        Global.GameUI.UpdateFamilyView();
    }

    private void ChooseInheritor(InheritorInfo inheritorInfo)
    {
        Inheritor best = inheritorInfo.Inheritor;

        inheritorInfo.PoseSelect();

        // Every heir except the chosen one gets the ignored pose.
        foreach (InheritorInfo currentInheritor in currentInheritors)
        {
            if (currentInheritor.Inheritor != inheritorInfo.Inheritor)
                currentInheritor.PoseIgnored();
        }

        StartCoroutine(Heritate());
    }

    IEnumerator Heritate()
    {
        Global.MusicBox.PlayAudio(AudioType.Birth, AudioSourceType.Sounds2);

        // Set before the pause so Update stops reacting to hover and clicks, and the choice cannot
        // change while waiting.
        isHeritageOver = true;

        yield return new WaitForSeconds(heritagePause);

        // The share is computed with the same formula the tooltip shows.
        Player.Inheritate(lastInheritor.Inheritor, GetHeritagePercentage(lastInheritor.Inheritor));

        HeritageOver();
    }
}
