/*
 * Runs the main menu. StartGame starts the thread and either skips straight into play with
 * fastStart, or sets a flag that makes Update roll the menu cart along +x until it reaches xBorder
 * and then starts the opening cutscene.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuManager : MonoBehaviour
{
    [SerializeField] Threader threader;
    [SerializeField] List<Transform> wheels;
    [SerializeField] float wheelRotateSpeed;
    [SerializeField] float vagonSpeed;
    [SerializeField] float xBorder;
    [SerializeField] bool fastStart;
    bool gameStarted = false;

    private void Start()
    {
        Global.MusicBox.PlayAudio(AudioType.MenuTheme, AudioSourceType.Music);
    }

    public void StartGame()
    {
        // Repeat calls after the first do nothing.
        if (!gameStarted)
        {
            Global.MusicBox.PlayAudio(AudioType.Click, AudioSourceType.Sounds);
            gameStarted = true;
            threader.StartThread();
            if (fastStart)
            {
                Global.CanDraw = true;
                gameObject.SetActive(false);
                Global.EncounterManager.AddFirstEncounters();
            }
            else
            {
                Global.MusicBox.PlayAudio(AudioType.MenuVagon, AudioSourceType.Sounds2);
            }
        }
    }

    public void ExitGame()
    {
        Application.Quit();
    }

    void Update()
    {
        if (gameStarted)
        {
            foreach (Transform wheel in wheels)
            {
                wheel.Rotate(wheelRotateSpeed * Time.deltaTime, 0f, 0f);
            }

            // Moves vagonSpeed units per second; with vagonSpeed 2 and 10 units to xBorder, the
            // cutscene starts after 5 seconds. Deactivating the object stops further Update calls,
            // so the cutscene starts once.
            transform.position += new Vector3(1, 0f, 0f) * vagonSpeed * Time.deltaTime;

            if (transform.position.x >= xBorder)
            {
                Global.MusicBox.PlayAudio(AudioType.StartCutsceneTheme, AudioSourceType.Music);
                Global.CutsceneManager.StartCutscene(Global.CutsceneManager.StartingCutscene);
                gameObject.SetActive(false);
            }
        }
    }
}
