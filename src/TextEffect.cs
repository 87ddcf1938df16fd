/*
 * Pop sets the scale to popScale, and Update then shrinks it linearly toward 1 over popTime
 * seconds: with popScale 1.5 and popTime 0.25, the scale drops by 2 per second. Until Pop is
 * called, currentPopTime is 0 and the scale is left untouched.
 */
using UnityEngine;

public class TextEffect : MonoBehaviour
{
    [SerializeField] private float popTime;
    [SerializeField] private float popScale;

    float currentPopTime;
    float currentPopScale;

    Transform rect;
    private void Start()
    {
        rect = GetComponent<Transform>();
    }
    private void Update()
    {
        if (currentPopTime > 0)
        {
            currentPopScale -= (popScale - 1) / popTime * Time.deltaTime;
            currentPopTime -= Time.deltaTime;
            rect.localScale = new Vector3(currentPopScale, currentPopScale, currentPopScale);
        }
    }
    public void Pop()
    {
        currentPopScale = popScale;
        currentPopTime = popTime;
  
    }
}
