/*
 * Central audio player registered as Global.MusicBox. Callers name a sound by AudioType and a
 * channel by AudioSourceType, and two switches map these to clips and AudioSources set in the
 * Inspector. PlayAudio always restarts the channel with the new clip, while PlayAudioStopChecked
 * leaves a busy channel alone.
 */
using System.Collections.Generic;
using UnityEngine;

public class MusicBox : MonoBehaviour
{
    [Header("Audio Sources")]

    [SerializeField]
    private AudioSource soundSource;
    [SerializeField]
    private AudioSource soundSource2;
    [SerializeField]
    private AudioSource soundSource3D;
    [SerializeField]
    private AudioSource musicSource;

    [Header("Audio Clips")]

    [SerializeField]
    private AudioClip click;
    /// <summary>
    /// Variants for AudioType.Steps; GetClip picks one at random.
    /// </summary>
    [SerializeField]
    private List<AudioClip> steps;
    [SerializeField]
    private AudioClip trade;
    [SerializeField]
    private AudioClip error;
    [SerializeField]
    private AudioClip enterSettlement;
    [SerializeField]
    private AudioClip leaveSettlement;
    [SerializeField]
    private AudioClip kiss;
    [SerializeField]
    private AudioClip encounterArrive;
    [SerializeField]
    private AudioClip loanTake;
    [SerializeField]
    private AudioClip perkShow;
    [SerializeField]
    private AudioClip birth;
    [SerializeField]
    private AudioClip heritage;

    [SerializeField]
    private AudioClip menuVagon;
    [SerializeField]
    private AudioClip menuTheme;
    [SerializeField]
    private AudioClip startCutsceneTheme;
    [SerializeField]
    private AudioClip worldTheme;
    [SerializeField]
    private AudioClip badEndingTheme;
    [SerializeField]
    private AudioClip goodEndingTheme;

    private void Awake() {

        Global.MusicBox = this;
    }

    public void PlayAudio(AudioType type, AudioSourceType source) {

        // Stopping first cuts off whatever the channel was playing, so the new clip, or the same
        // one, starts from the beginning.
        GetSource(source).Stop();
        GetSource(source).clip = GetClip(type);
        GetSource(source).Play();
    }

    public void PlayAudioStopChecked(AudioType type, AudioSourceType source) {

        // Skips the request while the channel is busy, so repeated step sounds during movement
        // don't restart each other.
        if (!GetSource(source).isPlaying) {
            GetSource(source).clip = GetClip(type);
            GetSource(source).Play();
        }
    }

    public AudioSource GetSource(AudioSourceType source) {

        // Unknown channel values fall back to the first sounds source.
        return source switch {
            AudioSourceType.Sounds => soundSource,
            AudioSourceType.Sounds2 => soundSource2,
            AudioSourceType.Sounds3D => soundSource3D,
            AudioSourceType.Music => musicSource,
            _ => soundSource,
        };
    }

    public AudioClip GetClip(AudioType type) {

        // Unknown types fall back to the click clip.
        return type switch {
            AudioType.Click => click,
            AudioType.Steps => steps[Random.Range(0, steps.Count)],
            AudioType.Trade => trade,
            AudioType.Error => error,
            AudioType.EnterSettlement => enterSettlement,
            AudioType.LeaveSettlement => leaveSettlement,
            AudioType.Kiss => kiss,
            AudioType.EncounterArrive => encounterArrive,
            AudioType.LoanTake => loanTake,
            AudioType.PerkShow => perkShow,
            AudioType.Birth => birth,
            AudioType.Heritage => heritage,
            AudioType.MenuVagon => menuVagon,
            AudioType.MenuTheme => menuTheme,
            AudioType.StartCutsceneTheme => startCutsceneTheme,
            AudioType.WorldTheme => worldTheme,
            AudioType.BadEndingTheme => badEndingTheme,
            AudioType.GoodEndingTheme => goodEndingTheme,
            _ => click,
        };
    }
}
