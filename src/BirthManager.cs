/*
 * Runs the birth scene. A button press hides the encounter and world views, spawns father, mother
 * and child figures, and starts a coroutine. The coroutine shows every parent perk, drops about
 * half of each parent's perks at random, and merges the rest into the child's list. Each perk text
 * reaches the child column through the Moving coroutine, and the main coroutine waits on the
 * shared goNext flag, so only one text moves at a time. Spawned figures and most texts are kept in
 * instances and destroyed when the next birth starts; ExitBirth then returns to encounters and
 * puts a child into the economy.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BirthManager : MonoBehaviour
{
    /// <summary>
    /// Every perk row is made from this prefab under perkTextAnchor, and the code fetches
    /// RectTransform, TMP_Text and TextEffect from it, so all three must be on its root.
    /// </summary>
    [SerializeField] private GameObject perkTextPrefab;
    [SerializeField] private GameObject birthUI;
    [SerializeField] private GameObject birthObjectUI;
    [SerializeField] private GameObject worldUI;
    [SerializeField] private GameObject worldUIObjects;
    [SerializeField] private GameObject encounterUI;
    [SerializeField] private Button birthButton;
    [SerializeField] private GameObject birthButtonText;

    [Space]
    [SerializeField] private Transform fatherPos;
    [SerializeField] private Transform motherPos;
    [SerializeField] private Transform childPos;
    [Space]
    [SerializeField] private Transform perkTextAnchor;
    /// <summary>
    /// Column offsets added to the prefab's own anchored position; row n of a column is shifted by
    /// n * perkHeight in y, e.g. perkHeight 30 puts row 2 at +60.
    /// </summary>
    [SerializeField] private Vector2 fatherPerkAnchor;
    [SerializeField] private Vector2 motherPerkAnchor;
    [SerializeField] private Vector2 childPerkAnchor;
    [SerializeField] private float perkHeight;

    [Space]
    [SerializeField] private float perkPopTime;
    [SerializeField] private float perkFloatTime;
    [SerializeField] private float pauseTimer;

    [Space]
    [SerializeField] private Encounter heritageEncounter;

    /// <summary>
    /// Owns the spawned figures and the perk texts that stay on screen; ClearInstances destroys
    /// them at the start of the next birth.
    /// </summary>
    List<GameObject> instances = new List<GameObject>();
    /// <summary>
    /// Handshake between InheritatePerks and Moving: cleared before each move, set by Moving when
    /// the text arrives.
    /// </summary>
    bool goNext;
    /// <summary>
    /// Created in StartBirth so its avatar and skins exist before its perks; the perks are set only
    /// when the coroutine finishes.
    /// </summary>
    Inheritor inheritor;

    private void Awake() => Global.BirthManager = this;

    /// <summary>
    /// Destroys every kept object and empties the list, so rows from the previous birth never pile
    /// up under the anchors.
    /// </summary>
    void ClearInstances()
    {
        foreach (GameObject go in instances)
            Destroy(go);
        instances.Clear();
    }

    // Нажатие кнопки в игре
    public void StartBirth()
    {
        Global.MusicBox.PlayAudio(AudioType.Birth, AudioSourceType.Sounds2);

        // Вначале очищаем все объекты, если были добавлены
        ClearInstances();

        // Как только нажимаем, блокируем кнопку, прячем само UI и UI камеры, выключаем камеру UI контракта и выключаем объект UI камеры
        birthButton.interactable = false;
        birthButtonText.SetActive(false);
        encounterUI.SetActive(false);
        birthUI.SetActive(true);
        birthObjectUI.SetActive(true);
        // The world UI and its objects are hidden together, and only when the world UI is active
        // in the hierarchy.
        if (worldUI.activeInHierarchy)
        {
            worldUI.SetActive(false);
            worldUIObjects.SetActive(false);
        }
        inheritor = new Inheritor();

        // Сперва спавним мужа, жену, а так же ребёнка
        GameObject father = Instantiate(Global.DB.MaleCharacterPrefabs[(int)Player.Avatar], fatherPos);
        father.GetComponentInChildren<ColorReplacerManager>().SetSkin(Player.Skins);
        instances.Add(father);
        GameObject mother = Instantiate(Global.DB.FemaleCharacterPrefabs[(int)Player.Wife.Avatar], motherPos);
        mother.GetComponentInChildren<ColorReplacerManager>().SetSkin(Player.Wife.Skins);
        instances.Add(mother);
        GameObject child = Instantiate(Global.DB.ChildCharacterPrefabs[(int)inheritor.Avatar], childPos);
        child.GetComponentInChildren<ColorReplacerManager>().SetSkin(inheritor.Skins);
        instances.Add(child);
        father.transform.localScale = mother.transform.localScale = child.transform.localScale = new Vector3(10, 10, 10);
        // Запускаем процесс передачи перков
        StartCoroutine(InheritatePerks(Player.Perks, Player.Wife.Perks));
    }

    IEnumerator InheritatePerks(List<MerchantPerk> fatherPerks, List<MerchantPerk> motherPerks)
    {
        // Working copies, so random removal leaves the player's and wife's lists intact; the
        // elements are the same perk objects, which lets FindIndex below map a kept perk back to
        // its displayed row.
        List<MerchantPerk> fperks = new List<MerchantPerk>(fatherPerks);
        List<MerchantPerk> mperks = new List<MerchantPerk>(motherPerks);
        List<MerchantPerk> inheritorPerks = new List<MerchantPerk>();

        // Сперва выводим все перки из деда и другого деда
        for (int i = 0; i < fatherPerks.Count; i++)
        {
            yield return new WaitForSeconds(perkPopTime);
            Global.MusicBox.PlayAudio(AudioType.PerkShow, AudioSourceType.Sounds);
            GameObject go = Instantiate(perkTextPrefab, perkTextAnchor);
            go.GetComponent<RectTransform>().anchoredPosition += fatherPerkAnchor + new Vector2(0, i * perkHeight);
            go.GetComponent<TMP_Text>().text = fatherPerks[i].TranslatePerk(true);
            go.GetComponent<TextEffect>().Pop();
            instances.Add(go);
        }
        for (int i = 0; i < motherPerks.Count; i++)
        {
            yield return new WaitForSeconds(perkPopTime);
            Global.MusicBox.PlayAudio(AudioType.PerkShow, AudioSourceType.Sounds);
            GameObject go = Instantiate(perkTextPrefab, perkTextAnchor);
            go.GetComponent<RectTransform>().anchoredPosition += motherPerkAnchor + new Vector2(0, i * perkHeight);
            go.GetComponent<TMP_Text>().text = motherPerks[i].TranslatePerk(true);
            go.GetComponent<TextEffect>().Pop();
            instances.Add(go);
        }

        // Потом пауза
        yield return new WaitForSeconds(pauseTimer);
        Debug.Log("Перки до: " + Player.Perks.Count);

        // Убираем случайные перки у каждого родителя
        int fatherRemoveCount = Mathf.CeilToInt(fperks.Count / 2f);
        int motherRemoveCount = Mathf.CeilToInt(mperks.Count / 2f);
        for (int i = 0; i < fatherRemoveCount; i++)
        {
            // The upper bound is exclusive and is read again on each pass as the list shrinks, so
            // the index is always in range.
            int removeIndex = Random.Range(0, fperks.Count);
            fperks.RemoveAt(removeIndex);
        }
        for (int i = 0; i < motherRemoveCount; i++)
        {
            int removeIndex = Random.Range(0, mperks.Count);
            mperks.RemoveAt(removeIndex);
        }

        // Потом двигаем противоположные (те что сберзили +2 и -2 или перевели цены с 50% на 100% и обратно и вычисляем сумму: 2 + 2 = 4)
        // и в конце выводим перки, которых нет в противоположном деде в общий список
        for (int i = 0; i < fperks.Count; i++)
        {
            // A perk of the father's opposite index with the other polarity is preferred; only if
            // none exists does the same perk with the same polarity count as the match.
            MerchantPerk oppositePerk = mperks.Find(x => x.PerkIndex == fperks[i].OppositePerk && x.IsGoodPerk != fperks[i].IsGoodPerk) ?? mperks.Find(x => x.IsGoodPerk == fperks[i].IsGoodPerk && x.PerkIndex == fperks[i].PerkIndex);
            // When intensify is true the two levels add up, otherwise the smaller level is
            // subtracted from the larger. Example: father +2, mother opposite +2 of other polarity
            // gives 0, so opposite perks of equal level fall into neither branch below and cancel;
            // identical perks of equal level add up in the second.
            bool intensify = oppositePerk != null && oppositePerk.PerkIndex == fperks[i].PerkIndex && oppositePerk.IsGoodPerk == fperks[i].IsGoodPerk;

            // Row of this perk in the original display, so its moving text starts where it was
            // first shown.
            int index = fatherPerks.FindIndex(x => x == fperks[i]);
            int oppositeIndex = motherPerks.FindIndex(x => x == oppositePerk);
            // With no match the father perk passes to the child at its own level and hidden flag,
            // and the copy is revealed.
            if (oppositePerk == null)
            {
                // Если нет - добавляем дефолтный перк
                inheritorPerks.Add(new MerchantPerk(fperks[i].IsGoodPerk, fperks[i].PerkIndex, fperks[i].IsHiddenPerk, fperks[i].PerkLevel));
                inheritorPerks[inheritorPerks.Count - 1].RevealPerk();

                GameObject go = Instantiate(perkTextPrefab, perkTextAnchor);
                fperks[i].RevealPerk();
                go.GetComponent<TMP_Text>().text = fperks[i].TranslatePerk(true);
                go.GetComponent<RectTransform>().anchoredPosition += fatherPerkAnchor + new Vector2(0, index * perkHeight);
                instances.Add(go);

                // Starts one move and waits frame by frame until Moving sets goNext, keeping the
                // moves strictly one after another.
                goNext = false;
                StartCoroutine(Moving(go.GetComponent<RectTransform>(), childPerkAnchor + new Vector2(0, (inheritorPerks.Count - 1) * perkHeight)));
                while (!goNext)
                    yield return new WaitForEndOfFrame();
            }
            else if (oppositePerk.PerkLevel > fperks[i].PerkLevel)
            {
                // Если значение противоположного перка БОЛЬШЕ - высчитываем разницу, выводим увеличенный перк
                inheritorPerks.Add(new MerchantPerk(oppositePerk.IsGoodPerk, oppositePerk.PerkIndex, false, intensify ? oppositePerk.PerkLevel + fperks[i].PerkLevel : oppositePerk.PerkLevel - fperks[i].PerkLevel));
                // The child takes the mother perk's kind. Example: father +1 and mother opposite
                // +3 give the mother's kind at 2; identical perks 1 and 3 give 4. The father text
                // then the mother text fly to the same child row.
                GameObject go = Instantiate(perkTextPrefab, perkTextAnchor);
                go.GetComponent<TMP_Text>().text = fatherPerks[index].TranslatePerk(true);
                go.GetComponent<RectTransform>().anchoredPosition += fatherPerkAnchor + new Vector2(0, index * perkHeight);

                goNext = false;
                StartCoroutine(Moving(go.GetComponent<RectTransform>(), childPerkAnchor + new Vector2(0, (inheritorPerks.Count - 1) * perkHeight)));
                while (!goNext)
                    yield return new WaitForEndOfFrame();

                GameObject secondGo = Instantiate(perkTextPrefab, perkTextAnchor);
                oppositePerk.RevealPerk();
                secondGo.GetComponent<TMP_Text>().text = oppositePerk.TranslatePerk(true);
                secondGo.GetComponent<RectTransform>().anchoredPosition += motherPerkAnchor + new Vector2(0, oppositeIndex * perkHeight);

                goNext = false;
                StartCoroutine(Moving(secondGo.GetComponent<RectTransform>(), childPerkAnchor + new Vector2(0, (inheritorPerks.Count - 1) * perkHeight)));
                while (!goNext)
                    yield return new WaitForEndOfFrame();

                // These two moving texts are not in instances, so they are destroyed here and
                // replaced by one popped text showing the merged result.
                Destroy(go);
                Destroy(secondGo);

                GameObject instance = Instantiate(perkTextPrefab, perkTextAnchor);
                instance.GetComponent<TMP_Text>().text = inheritorPerks[inheritorPerks.Count - 1].TranslatePerk(true);
                instance.GetComponent<RectTransform>().anchoredPosition += childPerkAnchor + new Vector2(0, (inheritorPerks.Count - 1) * perkHeight);
                instance.GetComponent<TextEffect>().Pop();
                instances.Add(instance);


                go = secondGo = null;
            }
            else if (oppositePerk.PerkLevel < fperks[i].PerkLevel || intensify)
            {
                // Если значение противоположного перка МЕНЬШЕ - высчитываем разницу, выводим перк из деда
                inheritorPerks.Add(new MerchantPerk(fperks[i].IsGoodPerk, fperks[i].PerkIndex, false, intensify ? fperks[i].PerkLevel + oppositePerk.PerkLevel : fperks[i].PerkLevel - oppositePerk.PerkLevel));
                // The child takes the father's kind. Example: father 3 against mother opposite 1
                // gives 2; identical perks of equal level also land here and add up. Opposite
                // perks of equal level add nothing, so the child row count does not advance.
                GameObject secondGo = Instantiate(perkTextPrefab, perkTextAnchor);
                secondGo.GetComponent<TMP_Text>().text = fperks[i].TranslatePerk(true);
                secondGo.GetComponent<RectTransform>().anchoredPosition += fatherPerkAnchor + new Vector2(0, index * perkHeight);

                goNext = false;
                StartCoroutine(Moving(secondGo.GetComponent<RectTransform>(), childPerkAnchor + new Vector2(0, (inheritorPerks.Count - 1) * perkHeight)));
                while (!goNext)
                    yield return new WaitForEndOfFrame();

                GameObject go = Instantiate(perkTextPrefab, perkTextAnchor);
                oppositePerk.RevealPerk();
                go.GetComponent<TMP_Text>().text = oppositePerk.TranslatePerk(true);
                go.GetComponent<RectTransform>().anchoredPosition += motherPerkAnchor + new Vector2(0, oppositeIndex * perkHeight);

                goNext = false;
                StartCoroutine(Moving(go.GetComponent<RectTransform>(), childPerkAnchor + new Vector2(0, (inheritorPerks.Count - 1) * perkHeight)));
                while (!goNext)
                    yield return new WaitForEndOfFrame();

                Destroy(secondGo);
                Destroy(go);

                GameObject instance = Instantiate(perkTextPrefab, perkTextAnchor);
                instance.GetComponent<TMP_Text>().text = inheritorPerks[inheritorPerks.Count - 1].TranslatePerk(true);
                instance.GetComponent<RectTransform>().anchoredPosition += childPerkAnchor + new Vector2(0, (inheritorPerks.Count - 1) * perkHeight);
                instance.GetComponent<TextEffect>().Pop();
                instances.Add(instance);


                secondGo = go = null;
            }
        }

        // Only mother perks left over from the random removal are considered here.
        for (int i = 0; i < mperks.Count; i++)
        {
            // && binds tighter than ||, so a father perk matches by either the opposite test or
            // the identical test; matched mother perks add nothing in this loop.
            MerchantPerk fperk = fperks.Find(x => x.PerkIndex == mperks[i].OppositePerk && x.IsGoodPerk != mperks[i].IsGoodPerk || x.IsGoodPerk == mperks[i].IsGoodPerk && x.PerkIndex == mperks[i].PerkIndex);
            // The mother perk's own row in the displayed column, used as the start of its move.
            int oppositeIndex = motherPerks.FindIndex(x => x == mperks[i]);

            // An unmatched mother perk passes to the child unchanged and revealed, like the
            // father's unmatched case.
            if (fperk == null)
            {
                // Если нет - добавляем дефолтный перк
                inheritorPerks.Add(new MerchantPerk(mperks[i].IsGoodPerk, mperks[i].PerkIndex, mperks[i].IsHiddenPerk, mperks[i].PerkLevel));
                inheritorPerks[inheritorPerks.Count - 1].RevealPerk();

                GameObject go = Instantiate(perkTextPrefab, perkTextAnchor);
                mperks[i].RevealPerk();
                go.GetComponent<TMP_Text>().text = mperks[i].TranslatePerk(true);
                go.GetComponent<RectTransform>().anchoredPosition += motherPerkAnchor + new Vector2(0, oppositeIndex * perkHeight);
                instances.Add(go);

                goNext = false;
                StartCoroutine(Moving(go.GetComponent<RectTransform>(), childPerkAnchor + new Vector2(0, (inheritorPerks.Count - 1) * perkHeight)));
                while (!goNext)
                    yield return new WaitForEndOfFrame();
            }
        }

        // Пушим все перки в Inheritor и добавляем его в список
        inheritor.SetPerks(inheritorPerks);
        // The inheritor joins the list only after all moves finish, so leaving the scene early
        // leaves no partial child in the list.
        Player.Inheritors.Add(inheritor);

        // Restored only here, so a new birth cannot start while this one is still animating.
        birthButton.interactable = true;
        birthButtonText.SetActive(true);
    }

    /// <summary>
    /// Moves one text linearly to finalPosition over perkFloatTime, then pops it, plays a sound and
    /// releases the waiting coroutine.
    /// </summary>
    IEnumerator Moving(RectTransform transform, Vector3 finalPosition)
    {
        Vector3 initialPos = transform.anchoredPosition;
        // The elapsed time i grows by the frame delta; with perkFloatTime 1 and i at 0.5 the text
        // sits halfway.
        for (float i = 0; i < perkFloatTime; i += Time.deltaTime)
        {
            yield return new WaitForEndOfFrame();
            transform.anchoredPosition = initialPos + (finalPosition - initialPos) * (i / perkFloatTime);
        }
        // The loop stops before the fraction reaches 1, so the exact end position is set here.
        transform.anchoredPosition = finalPosition;
        transform.gameObject.GetComponent<TextEffect>().Pop();

        Global.MusicBox.PlayAudio(AudioType.PerkShow, AudioSourceType.Sounds);
        goNext = true;
    }

    /// <summary>
    /// Leaves the scene: restores the encounter UI, queues the end encounter, and gives the newborn
    /// a product slot.
    /// </summary>
    public void ExitBirth()
    {
        Global.MusicBox.PlayAudio(AudioType.Click, AudioSourceType.Sounds);

        birthUI.SetActive(false);
        birthObjectUI.SetActive(false);

        encounterUI.SetActive(true);

        Global.EncounterManager.StartEndEncounter();
        // The heritage encounter is added only while the player has fewer than two inheritors.
        if (Player.Inheritors.Count < 2)
            Global.EncounterManager.AddEncounter(heritageEncounter, 0, true, true);

        // Находим место в продуктах, ставим туда котёнка
        int index = Player.PlayerEconomy.FindEmptyIndexInProducts(true);
        // When every slot is a wife or a child, the child takes no slot.
        if (index == -1 && System.Array.Exists(Player.PlayerEconomy.Products, x => x.Type != ProductType.Wife && x.Type != ProductType.Child))
        {
            // Retries random slots until one is neither wife nor child; the Exists check above
            // guarantees such a slot, so the loop ends.
            bool success = false;

            do
            {
                success = false;

                index = Random.Range(0, Player.PlayerEconomy.Products.Length);

                if (Player.PlayerEconomy.Products[index].Type != ProductType.Wife && Player.PlayerEconomy.Products[index].Type != ProductType.Child)
                    success = true;
            }
            while (!success);
        }


        // index is still -1 only when every slot holds a wife or a child, and then no product is
        // replaced.
        if (index != -1)
            Player.PlayerEconomy.Products[index] = Ware.GetWare(ProductType.Child, 1);
        // Decremented on each call, whether or not the child took a slot.
        Player.Expenses--;
        Global.GameUI.UpdateFamilyView();
    }
}
