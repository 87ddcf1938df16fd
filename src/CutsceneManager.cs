using UnityEngine;

/// <summary>
/// Shows one cutscene of the scene and hides the others; the end of a cutscene's animation calls
/// MapStarterTweak.
/// </summary>
public class CutsceneManager : MonoBehaviour
{
    [SerializeField] private GameObject startingCutscene;
    [SerializeField] private GameObject goodEndingCutscene;
    [SerializeField] private GameObject endingNoInheritorsCutscene;
    [SerializeField] private GameObject endingNoMoneyCutscene;

    public GameObject StartingCutscene => startingCutscene;
    public GameObject GoodEndingCutscene => goodEndingCutscene;
    public GameObject EndingNoInheritorsCutscene => endingNoInheritorsCutscene;
    public GameObject EndingNoMoneyCutscene => endingNoMoneyCutscene;

    private void Awake() => Global.CutsceneManager = this;

    public void StartCutscene(GameObject cutscene)
    {
        foreach (GameObject item in new[] { startingCutscene, goodEndingCutscene, endingNoInheritorsCutscene, endingNoMoneyCutscene })
        {
            item.SetActive(item == cutscene);
        }
    }
}
