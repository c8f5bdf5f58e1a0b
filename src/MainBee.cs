/*
 * Steers the player bee. It flies forward at speed every frame, turns toward a held mouse pointer
 * at up to turnSpeed degrees per second, and mirrors its heading at the screen edges. Pause and
 * Resume switch all movement off and on; other scripts, such as the wasps, read the state through
 * CheckPause.
 */
using UnityEngine;

public class MainBee : MonoBehaviour
{
    public static MainBee Instance;
    public Transform player;

    public float speed = 5.0f;
    public float turnSpeed = 100;

    private float cameraDistance = 10;

    private Vector3 screenPoint = Vector3.zero;
    private Vector3 relativePos;

    // Flags that keep the bee from rotating wildly on startup before the first click
    private bool firstMove = false;
    private bool ableToMove = false;
    private bool isPause = false;
    private float minRadiusForRotation = .5f;

    private void Awake()
    {
        Instance = this;

        // The main bee is the head of the follower chain that GameController.PlaceBeesInSlots
        // walks back through previousBee.
        FollowerBee.tail = transform;

        // Starts frozen; GameController.Start calls Resume.
        Pause();
    }

    void Update()
    {
        if (isPause)
        {
            return;
        }
        //Move it in XY plane
        player.position += player.forward * Time.deltaTime * speed;

        if (Input.GetMouseButton(0))
        {
            // Turning is re-armed only after the pointer moves more than 10 pixels from where it
            // was last stored.
            if ((screenPoint - Input.mousePosition).magnitude > 10)
            {
                ableToMove = true;
            }

            firstMove = true;
            screenPoint = Input.mousePosition;
            // Gives ScreenToWorldPoint a depth of 10 units in front of the camera.
            screenPoint.z = cameraDistance;
        }

        Vector3 screenPos = Camera.main.WorldToScreenPoint(player.position);
        Vector3 rotation = player.forward;

        // Flips the heading only when the bee is past an edge and still moving outward; for
        // example, forward (0.6, 0.8, 0) past the right edge becomes (-0.6, 0.8, 0).
        if ((screenPos.x > Screen.width) && (player.forward.x > 0) || ((screenPos.x < 0) && (player.forward.x < 0)))
        {
            ableToMove = false;
            rotation = Vector3.Reflect(player.forward, Vector3.right);
            player.LookAt(rotation + player.position, player.up);
        }

        if ((screenPos.y > Screen.height) && (player.forward.y > 0) || ((screenPos.y < 0) && (player.forward.y < 0)))
        {
            ableToMove = false;
            rotation = Vector3.Reflect(player.forward, Vector3.up);
            player.LookAt(rotation + player.position, player.up);
        }

        if (firstMove == true)
        {
            relativePos = Camera.main.ScreenToWorldPoint(screenPoint) - player.position;
            Quaternion newRelation = Quaternion.LookRotation(relativePos, player.up);

            // Steering stops once the bee faces the target or is within 0.5 units of it.
            if (player.rotation == newRelation || relativePos.magnitude < minRadiusForRotation)
            {
                ableToMove = false;
            }

            if (ableToMove == true)
            {
                Quaternion nextRotation = Quaternion.RotateTowards(player.rotation, newRelation, turnSpeed * Time.deltaTime);
                player.rotation = nextRotation;
            }
        }
    }

    public void Pause()
    {
        isPause = true;
    }
    public bool CheckPause()
    {
        return isPause;
    }

    public void Resume()
    {
        isPause = false;
    }
}
