/*
 * Moves the camera to follow target in x and y, or pushes it toward fixed depths while the mouse
 * is near the top or bottom of the screen. CheckBoundries keeps the goal position above a floor
 * height and within an x range before each move. Without a target, the camera drifts upward.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class FollowCamera : MonoBehaviour
{
    public float interpVelocity;
    public Transform target;
    public Transform startingPosition;
    Vector3 targetPos;
    public bool TrackModifier;
    /// <summary>
    /// Only its height is used, as the pointer band that decides between the depth moves and
    /// following.
    /// </summary>
    Rect rec = GUIHelper.screenRect(0.1f, 0.2f, 1.0f, 0.8f);
    // Use this for initialization
    void Start()
    {
        targetPos = transform.position;
    }
    private void CheckBoundries()
    {
        // The floor is 120 when TrackModifier is set and 80 otherwise; x is held between -500 and
        // 520, and z is left unclamped.
        if (!TrackModifier)
        {
            if (targetPos.y < 80)
            {
                targetPos = new Vector3(targetPos.x, 80, targetPos.z);
            }

        }
        else
        {
            if (targetPos.y < 120)
            {
                targetPos = new Vector3(targetPos.x, 120, targetPos.z);
            }
        }
        if (targetPos.x < -500)
        {
            targetPos = new Vector3(-500, targetPos.y, targetPos.z);

        }
        else if (targetPos.x > 520)
        {
            targetPos = new Vector3(520, targetPos.y, targetPos.z);

        }

    }
    // Update is called once per frame
    void Update()
    {
        if (target)
        {
            if (target.position == startingPosition.position)
            {
                // While target sits at startingPosition, the camera stays where it is.
                return;
            }
            var l_Pos = Input.mousePosition;
            if (Screen.height - rec.height > l_Pos.y)
            {

                targetPos = new Vector3(targetPos.x, targetPos.y, -250);
                CheckBoundries();
                transform.position = Vector3.Lerp(transform.position, targetPos, 0.01f);

            }
            else if (rec.height < l_Pos.y)
            {
                targetPos = new Vector3(targetPos.x, targetPos.y, 170);
                CheckBoundries();
                transform.position = Vector3.Lerp(transform.position, targetPos, 0.01f);
            }
            else
            {
                Vector3 posNoZ = transform.position;
                // Copying target's z means only the x and y offset drives the chase.
                posNoZ.z = target.position.z;

                Vector3 targetDirection = (target.transform.position - posNoZ);

                interpVelocity = targetDirection.magnitude * 3f;

                targetPos = transform.position + (targetDirection.normalized * interpVelocity * Time.deltaTime);
                CheckBoundries();

                // Example: with a 10-unit offset and a deltaTime of 0.02, the speed is 30 and
                // targetPos lies 0.6 units ahead. Unless CheckBoundries moves targetPos, the lerp
                // then moves the camera 0.18 units.
                transform.position = Vector3.Lerp(transform.position, targetPos, 0.3f);
            }
        }
        else
        {
            // Raises the goal 50 units per second until it reaches a height of 120.
            if (targetPos.y < 120)
            {
                targetPos = new Vector3(targetPos.x, targetPos.y + 50 * Time.deltaTime, targetPos.z);
                transform.position = Vector3.Lerp(transform.position, targetPos, 0.3f);
            }
        }
    }
}
