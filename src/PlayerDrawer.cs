/*
 * Animates the player's token across world grid tiles. MovePath queues a path, and MovePlayer
 * starts each step: it updates Player.Position at once, aims finishPosition at the tile's world
 * position, turns the token with the Rotator coroutine and spends a turn through TimeManager.
 * Update slides the token toward finishPosition. On arrival, it either takes the next queued tile
 * or stops and tries to enter a settlement.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerDrawer : MonoBehaviour
{
    [SerializeField]
    private GameObject playerObject;

    [Space]

    [SerializeField]
    private float speed;
    [SerializeField]
    private float turnTime;

    /// <summary>
    /// World position of the tile currently being walked to.
    /// </summary>
    private Vector3 finishPosition;

    private bool isMoving;
    /// <summary>
    /// Checked only on arrival, so the token always finishes its current tile before halting.
    /// </summary>
    private bool stopMoving;

    Queue<Vector2Int> currentPath = new Queue<Vector2Int>();

    private void Awake() {

        Global.PlayerDrawer = this;
    }

    public bool IsMoving() {
        return isMoving;
    }

    public void StopMoving() {
        stopMoving = true;
    }

    /// <summary>
    /// Resumes toward the unchanged finishPosition; the remaining queue continues on the next
    /// arrival.
    /// </summary>
    public void ContinueMoving() {
        stopMoving = false;
        isMoving = true;
    }

    public void ContinueEnterSettlement() {
        Global.TradeUI.TryEnterSettlement();
    }

    public void ChangeSpeed(float spd) {
        speed = spd;
    }

    private void Update() {

        if (isMoving) {

            playerObject.transform.position += (finishPosition - playerObject.transform.position).normalized *
                speed * Time.deltaTime;

            // The arrival threshold is twice one frame's step, so the token cannot overshoot and
            // jitter. With speed 5 and 0.02 s frames, the step is 0.1 and arrival triggers within
            // 0.2.
            if (Vector3.Distance(playerObject.transform.position, finishPosition) < speed * Time.deltaTime * 2) {

                if (currentPath.Count > 0 && !stopMoving) {
                    MovePlayer(currentPath.Dequeue());
                }
                else {
                    stopMoving = false;
                    isMoving = false;

                    // Settlement entry is tried only in world state and while the game is not
                    // over.
                    if (!Global.GameOver && Global.GameState == GameState.World)
                        Global.TradeUI.TryEnterSettlement();
                }
            }
        }
    }

    private IEnumerator Rotator(Vector3 initialRotation, Vector3 targetRotation) {

        for (float i = 0; i < turnTime; i += Time.deltaTime) {
            // The fraction i / turnTime grows from 0 toward 1 as frame time builds up.
            playerObject.transform.rotation = Quaternion.Lerp(Quaternion.Euler(initialRotation), Quaternion.Euler(targetRotation), i / turnTime);
            yield return new WaitForEndOfFrame();
        }
    }

    public void MovePlayer(Vector2Int position) {

        Global.MusicBox.PlayAudioStopChecked(AudioType.Steps, AudioSourceType.Sounds3D);

        // Stops any earlier Rotator so two turns don't overlap.
        StopAllCoroutines();
        playerObject.transform.rotation = Quaternion.LookRotation(finishPosition - playerObject.transform.position, Vector3.up);

        // The logical position changes at the start of the step, before the token visibly arrives.
        Player.Position = position;

        finishPosition = Global.WorldInstanceGrid[position.x, position.y].transform.position;

        
        StartCoroutine(Rotator(playerObject.transform.eulerAngles, 
            Quaternion.LookRotation(finishPosition - playerObject.transform.position, Vector3.up).eulerAngles));

        isMoving = true;
        playerObject.transform.forward = transform.forward;

        // Each single-tile step, including every tile of a path, costs one Moving action.
        Global.TimeManager.ProceedTime(GameActionType.Moving);
    }

    public void MovePath(List<Vector2Int> path) {
        // A new path replaces any remaining queue; the first tile is taken at once and the rest
        // one per arrival.
        currentPath = new Queue<Vector2Int>(path);

        MovePlayer(currentPath.Dequeue());
    }

    /// <summary>
    /// Places the token directly on Player.Position's tile, with no animation and no time spent.
    /// </summary>
    public void TeleportPlayer() {

        playerObject.SetActive(true);
        playerObject.transform.position = Global.WorldInstanceGrid[Player.Position.x, Player.Position.y].transform.position;
    }
}
