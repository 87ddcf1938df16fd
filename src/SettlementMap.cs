/*
 * Scales the settlement map in and out over shrinkTime. Enlarge grows it from zero to full size
 * while the state is Menu, then sets Settlement. Shrink scales it back down, calls
 * TradeUI.LeaveSettlement and deactivates the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SettlementMap : MonoBehaviour
{
    [SerializeField]
    private float shrinkTime;

    private void Awake()
    {
        // Starts at zero scale, so the map stays invisible until entered.
        transform.localScale = Vector3.zero;
    }

    public void EnterSettlement() {
        // Resetting to zero makes the growth always start from nothing.
        transform.localScale = Vector3.zero;

        StartCoroutine(Enlarge());
    }

    public void LeaveSettlement() {
        StartCoroutine(Shrink());
    }

    private IEnumerator Enlarge() {

        Global.GameState = GameState.Menu;

        for (float i = 0; i < shrinkTime; i += Time.deltaTime) {
            transform.localScale = new Vector3(i / shrinkTime, i / shrinkTime, i / shrinkTime);
            yield return new WaitForEndOfFrame();
        }

        // The loop stops before the fraction reaches 1, so the exact full scale is set afterwards.
        transform.localScale = Vector3.one;

        Global.GameState = GameState.Settlement;
    }

    private IEnumerator Shrink() {

        for (float i = 0; i < shrinkTime; i += Time.deltaTime) {
            transform.localScale = new Vector3(1 - i / shrinkTime, 1 - i / shrinkTime, 1 - i / shrinkTime);
            yield return new WaitForEndOfFrame();
        }

        transform.localScale = Vector3.zero;

        Global.TradeUI.LeaveSettlement();

        gameObject.SetActive(false);
    }

}
