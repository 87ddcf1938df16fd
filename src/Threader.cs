/*
 * Runs world generation on a background thread and drives the loading bar. StartThread seeds
 * Global.RND, sets up player data and starts WorldGenerator.GenerateWorld on a new thread.
 * SetupLoadingBar and AddLoadingBar update progress fields that FixedUpdate copies to the UI.
 * FixedUpdate polls the thread until it stops, then waits for Global.CanDraw before building the
 * world objects and placing the player.
 */
using System.Threading;
using UnityEngine;
using TMPro;

public class Threader : MonoBehaviour
{
    [SerializeField]
    private WorldGenerator worldGenerator;

    [SerializeField]
    private RectTransform loadingBar;
    [SerializeField]
    private TMP_Text loadingLabel;

    private Thread generationThread;

    /// <summary>
    /// Starts at 1, so the bar has a nonzero divisor before any setup.
    /// </summary>
    private float barMaximumAmount = 1;
    private float barCurrentAmount;

    private string loadingLabelText = "";

    private bool generationOver;

    System.Diagnostics.Stopwatch timer = new System.Diagnostics.Stopwatch();

    private void Awake() {

        Global.GameOver = false;
        Global.StartGame = false;
        Global.CanDraw = false;

        GlobalThreader.Threader = this;

        loadingLabel.gameObject.SetActive(false);
    }

    public void StartThread() {

        // A running generation blocks new starts; FixedUpdate clears the field only once it sees
        // the thread stopped.
        if (generationThread == null) {
            generationOver = false;

            worldGenerator.ClearWorld();

            // A seed in -999999..999998 creates Global.RND for this run and is logged below.
            int seed = Random.Range(-999999, 999999);
            Global.RND = new System.Random(seed);

            // Player data is set up on the main thread before the worker starts.
            Global.PlayerManager.SetupPlayerVariables();

            loadingLabel.gameObject.SetActive(true);

            timer.Restart();

            generationThread = new Thread(() => worldGenerator.GenerateWorld());
            generationThread.Start();

            Debug.Log("Поток запущен: " + seed);
        }
    }

    public void SetupLoadingBar(float maximumAmount, string loadingText) {
        barMaximumAmount = maximumAmount;
        barCurrentAmount = 0;
        loadingLabelText = loadingText;

        Debug.Log(loadingText + ": " + maximumAmount);
    }

    public void AddLoadingBar() { 
        barCurrentAmount++;
    }

    private void FixedUpdate() {

        // While the thread runs, its state is checked; the bar is redrawn on every step.
        if (generationThread != null) {
            if (generationThread.ThreadState == ThreadState.Stopped) {
                generationThread = null;
                timer.Stop();

                System.TimeSpan elapsed = timer.Elapsed;
                // Prints the elapsed time as seconds and milliseconds, e.g. 3.042.
                Debug.Log("Поток генерации: " + string.Format("{0:0}.{1:000}", (int)elapsed.TotalSeconds, elapsed.Milliseconds));

                generationOver = true;
            }
        }
        // The clamp keeps the divisor at 1 or more; 30 of 120 steps gives a scale of 0.25.
        loadingBar.localScale = new Vector3(barCurrentAmount / Mathf.Clamp(barMaximumAmount, 1, 999999), 1, 1);
        loadingLabel.text = loadingLabelText;

        // Scene objects are built here on the main thread, only after generation has finished and
        // CanDraw is set.
        if (generationOver && Global.CanDraw) {
            generationOver = false;

            loadingLabel.gameObject.SetActive(false);

            // World objects must exist before InitializePlayer, which teleports onto
            // WorldInstanceGrid.
            worldGenerator.InstantiateWorld();
            Global.PlayerManager.InitializePlayer();

            Global.CameraMoving.JumpToPlayer();
        }
    }
    private void Update() {

    }
}
