/*
 * Sets the Animator's "Offset" to a random value in 0..1 at start, applies startingAnim as "Pose"
 * unless it is -1, and ResetAnimation sets Pose back to 0.
 */
using UnityEngine;

public class AnimatorTweaks : MonoBehaviour
{
    [SerializeField]
    private int startingAnim = -1;

    private void Start() {
        GetComponent<Animator>().SetFloat("Offset", Random.Range(0.0f, 1.0f));

        if (startingAnim != -1)
            GetComponent<Animator>().SetInteger("Pose", startingAnim);
    }

    public void ResetAnimation() {
        GetComponent<Animator>().SetInteger("Pose", 0);
    }
}
