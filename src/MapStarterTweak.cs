/*
 * StartGame sets Global.CanDraw, which lets Threader build the generated world, and adds the first
 * encounters; RestartGame reloads scene 0.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MapStarterTweak : MonoBehaviour
{
    public void StartGame() {
        Global.CanDraw = true;
        Global.EncounterManager.AddFirstEncounters();
    }

    public void RestartGame() {
        SceneManager.LoadScene(0, LoadSceneMode.Single);
    }
}
