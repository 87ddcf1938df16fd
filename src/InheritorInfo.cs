/*
 * Drives an Animator's "Pose" integer for one Inheritor; Setup must run before ChangePose, which
 * reads Inheritor.Pose.
 */
using UnityEngine;

public class InheritorInfo : MonoBehaviour
{
    private Inheritor _inheritor;
    private bool isDone;
    public Inheritor Inheritor => _inheritor;
    public void Setup(Inheritor inheritor)
    {
        _inheritor = inheritor;
    }
    public void TryInheritate()
    {
        Global.HeritageManager.HeritageOver();
    }
    /// <summary>
    /// Once PoseSelect or PoseIgnored has set isDone, ChangePose no longer changes the pose;
    /// ResetPose writes 0 but does not clear isDone.
    /// </summary>
    public void ChangePose()
    {
        if (GetComponent<Animator>().GetInteger("Pose") != Inheritor.Pose && !isDone)
        {
            GetComponent<Animator>().SetInteger("Pose", Inheritor.Pose);
        }
    }
    public void PoseSelect()
    {
        GetComponent<Animator>().SetInteger("Pose", 11);
        isDone = true;
    }
    public void ResetPose()
    {
        GetComponent<Animator>().SetInteger("Pose", 0);
    }
    public void PoseIgnored()
    {
        GetComponent<Animator>().SetInteger("Pose", 99);
        isDone = true;
    }
}
