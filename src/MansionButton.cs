/*
 * Handles buying the mansion once. TryPay compares the player's money with mansionPrice; if the
 * money is enough, it plays the trade sound, sets the banker's pose, locks the exit button and
 * starts Overture, which calls Player.LossCause(true) after 1.5 seconds. Otherwise it plays the
 * error sound and a different pose, and isOver blocks any repeat once a purchase succeeds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class MansionButton : MonoBehaviour
{
    [SerializeField] private Animator banker;
    [SerializeField] private int mansionPrice;
    [SerializeField] private Button exitButton;
    private bool isOver;
    public void TryPay()
    {
        if(!isOver)
        {
            if(Player.PlayerEconomy.CurrentMoney >= mansionPrice)
            {
                Global.MusicBox.PlayAudio(AudioType.Trade, AudioSourceType.Sounds);
                banker.SetInteger("Pose", 11);
                isOver = true;
                exitButton.interactable = false;
                StartCoroutine(Overture());
                
            }
            else
            {
                Global.MusicBox.PlayAudio(AudioType.Error, AudioSourceType.Sounds);
                banker.SetInteger("Pose", 98);
            }
            
        }
    }
    public System.Collections.IEnumerator Overture()
    {
        yield return new WaitForSeconds(1.5f);
        Player.LossCause(true);
    }
}
