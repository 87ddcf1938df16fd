/*
 * Moves and turns the world-map camera each frame while the game is in the World state. When the
 * player's piece is idle, the cursor near a screen edge pans the camera over the ground relative
 * to its yaw. The scroll wheel raises or lowers it, a right-button drag turns it about the
 * vertical axis, Space snaps it onto the followed object, and the position is then clamped to the
 * map bounds. While the piece moves, the camera instead eases toward a point behind it. Awake
 * publishes the instance as Global.CameraMoving.
 */
using UnityEngine;

public class CameraMoving : MonoBehaviour
{
    [SerializeField] private float horizontalSpeed;
    [SerializeField] private float verticalSpeed;
    [SerializeField] private float rotatingSpeed;
    [SerializeField] private float borderWidth;
    /// <summary>
    /// Each clamp Vector2 holds the minimum in x and the maximum in y for one position axis, and is
    /// applied at the end of every idle frame.
    /// </summary>
    [SerializeField] private Vector2 xClamp;
    [SerializeField] private Vector2 yClamp;
    [SerializeField] private Vector2 zClamp;
    [SerializeField] private Vector2 xRotationClamp;
    [SerializeField] private TMPro.TMP_Text text;
    [SerializeField] private GameObject worldObject;
    [Space]
    [SerializeField] private float followSpeed;
    [SerializeField] private GameObject followVagon;

    /// <summary>
    /// True while the right mouse button is held; it is used to detect the first frame of a drag.
    /// </summary>
    bool isRotatingY;
    Vector3 initialScreen;
    Vector3 initialRotation;
    private void Awake()
    {
        Global.CameraMoving = this;
    }


    /// <summary>
    /// Puts the camera 25 units back along its own view direction from the followed object, so that
    /// object sits at the center of the view at any rotation; no map clamp is applied here.
    /// </summary>
    public void JumpToPlayer()
    {
        transform.position = followVagon.transform.position - transform.forward.normalized * 25;
    }



    //Update is called once per frame
    void Update()
    {
        if (Global.GameState == GameState.World)
        {
            if (!Global.PlayerDrawer.IsMoving())
            {
                // Writes the raw cursor coordinates to the assigned label on every idle frame.
                text.text = "x: " + Input.mousePosition.x + "y: " + Input.mousePosition.y;
                //Сначала сдвигаем камеру, если выход за пределы
                float xBorderOffset = (Input.mousePosition.x - Screen.width / 2f) / (Screen.width / 2f);
                // Together with the line above, this maps the cursor to -1..1 from the screen
                // center: on a 1920-wide screen, x = 0 gives (0 - 960) / 960 = -1, the center
                // gives 0, and the right edge gives 1.
                float yBorderOffset = (Input.mousePosition.y - Screen.height / 2f) / (Screen.height / 2f);

                // Scaling by frame time keeps pan speed independent of frame rate; because the pan
                // below multiplies by the offset's absolute value again, the step grows with the
                // square of the offset (an offset of 0.5 pans at a quarter of full speed).
                float xMovement = xBorderOffset * horizontalSpeed * Time.deltaTime;
                float yMovement = yBorderOffset * horizontalSpeed * Time.deltaTime;

                //передвигаем камеру
                transform.position += new Vector3(0, Input.mouseScrollDelta.y * verticalSpeed * Time.deltaTime, 0);
       
                //Задаем курсор на игрока
                if (Input.GetKeyDown(KeyCode.Space))
                {
                    JumpToPlayer();
                }

                //Поворачиваем камеру
                if (Input.GetMouseButton(1))
                {
                    // Cursor and rotation are captured only on the first frame of a drag, so the
                    // yaw below is measured from the drag's start instead of accumulating each
                    // frame.
                    if (!isRotatingY)
                    {
                        initialScreen = Input.mousePosition;
                        initialRotation = transform.rotation.eulerAngles;
                    }
                    isRotatingY = true;
                }
                else
                {
                    // Edge panning runs only when not dragging, and only when the cursor lies
                    // within borderWidth (a fraction of screen size) of an edge, e.g. with 0.05 on
                    // a 1920-wide screen, x < 96 or x > 1824; the step is rotated by the camera's
                    // yaw so that pushing the cursor up moves forward in view.
                    isRotatingY = false;
                    //передвигаем по карте
                    if (Input.mousePosition.x < Screen.width * borderWidth || Input.mousePosition.x > Screen.width - Screen.width * borderWidth
                        || Input.mousePosition.y < Screen.height * borderWidth || Input.mousePosition.y > Screen.height - Screen.height * borderWidth)
                    {
                        //Rotate vector
                        transform.position += Quaternion.AngleAxis(transform.eulerAngles.y, Vector3.up) * new Vector3(xMovement * Mathf.Abs(xBorderOffset), 0, yMovement * Mathf.Abs(yBorderOffset));
                    }
                }

                if (isRotatingY)
                {
                    // Yaw is the start yaw plus the horizontal drag as a fraction of screen width
                    // times rotatingSpeed, while pitch and roll are kept: with rotatingSpeed 180,
                    // dragging 960 px left on a 1920-wide screen adds 90 degrees.
                    transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, initialRotation.y + (initialScreen.x - Input.mousePosition.x) / Screen.width * rotatingSpeed, transform.rotation.eulerAngles.z);
                }


                //Обрезаем по пределам карты
                transform.position = new Vector3
                    (
                    Mathf.Clamp(transform.position.x, xClamp.x, xClamp.y),
                    Mathf.Clamp(transform.position.y, yClamp.x, yClamp.y),
                    Mathf.Clamp(transform.position.z, zClamp.x, zClamp.y)
                    );
            }
            else
            {
                // Each frame this covers the fraction followSpeed * deltaTime of the remaining gap
                // to a point 40 units behind the object along the view, easing in as the gap
                // shrinks; the map clamp is skipped in this branch.
                transform.position += (followVagon.transform.position - transform.forward.normalized * 40 - transform.position) * followSpeed * Time.deltaTime;
            }
        }
    }
}
