using UnityEngine;

/// <summary>
/// Drives the Animator's integer "Pose" for the Wife passed to Setup, whose PoseIndex ChangePose
/// needs. PoseSelect and PoseIgnored set final values and isDone; after that ChangePose and
/// PoseDecline leave the pose alone. ResetPose writes 0 without clearing isDone.
/// </summary>
public class WifeInfo : MonoBehaviour
{
    private Wife Wife;

    private bool isDone;
    public bool IsDone { get { return isDone; } }

    public void Setup(Wife wife)
    {
        Wife = wife;
    }
    public Wife GetWife()
    {
        return Wife;
    }

    public void ChangePose()
    {
        if (GetComponent<Animator>().GetInteger("Pose") != Wife.PoseIndex && !isDone)
        {
            GetComponent<Animator>().SetInteger("Pose", Wife.PoseIndex);
        }
    }
    public void PoseSelect()
    {
        GetComponent<Animator>().SetInteger("Pose", 100);
        isDone = true;
    }
    public void PoseDecline()
    {
        if (GetComponent<Animator>().GetInteger("Pose") != 98 && !isDone)
        {
            GetComponent<Animator>().SetInteger("Pose", 98);
        }
    }
    public void PoseIgnored()
    {
        GetComponent<Animator>().SetInteger("Pose", 99);
        isDone = true;
    }
    public void ResetPose()
    {
        GetComponent<Animator>().SetInteger("Pose", 0);
    }
}
