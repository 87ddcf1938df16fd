/*
 * A clickable loan casket in a settlement's bank. Setup binds it to a settlement and one of its
 * loans. GetLoan takes that loan once through Global.BankManager, removes it from the settlement's
 * list, plays its sound and animations, and sets isOver so later clicks and hovers do nothing.
 * OnEnable resets the lid and both flags each time the object is shown.
 */
using System.Collections.Generic;
using UnityEngine;

public class LoanButton : MonoBehaviour
{
    [SerializeField] private float speed;
    [SerializeField] private float maxAngle;
    [SerializeField] private Transform casket;
    [SerializeField] Animator banker;
    Settlement _settlement;
    public Settlement Settlement => _settlement;

    Loan _loan;
    public Loan Loan => _loan;

    float currentAngle;
    bool hover;
    bool isOver;
    public bool IsOver => isOver;
    public void GetLoan()
    {
        if(!isOver)
        {
            Global.MusicBox.PlayAudio(AudioType.LoanTake, AudioSourceType.Sounds2);
            Global.BankManager.GetLoan(_loan);
            _settlement.Loans.Remove(_loan);
            banker.SetInteger("Pose", 11);
            GetComponent<Animator>().SetBool("Play", true);

            isOver = true;

        }

    }
    private void OnEnable()
    {
        currentAngle = 0;
        hover = false;
        isOver = false;
        casket.localRotation = Quaternion.Euler(0, 0, 0);
    }
    public void Hover()
    {
        if(!isOver)
        {
            hover = true;
        }
    }
    public void Setup(Settlement st, Loan loan)
    {
        _settlement = st;
        _loan = loan;
    }
    /// <summary>
    /// The hover flag is consumed here each frame, so the lid keeps opening only while Hover is
    /// called every frame: with speed 90 and maxAngle 30, it opens fully in a third of a second and
    /// closes at the same rate.
    /// </summary>
    private void LateUpdate()
    {
        if(hover)
        {
            currentAngle = Mathf.Clamp(currentAngle + speed * Time.deltaTime, 0, maxAngle);
            hover = false;
        }
        else
        {
            currentAngle = Mathf.Clamp(currentAngle - speed * Time.deltaTime, 0, maxAngle);
        }

        casket.localRotation = Quaternion.Euler(currentAngle, 0, 0);
    }
}
