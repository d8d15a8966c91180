/*
 * Orbits the camera around target using touch, mouse and joystick input. Each LateUpdate
 * accumulates yaw x and pitch y and adjusts distance from the scroll wheel and a second joystick
 * axis. It then clamps pitch and places the camera on a sphere around target. Touch and mouse
 * rotation only count while the pointer is inside a central screen region, so presses near the
 * edges leave the view unchanged.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Mouse Orbit")]
[System.Serializable]
public class BetterMouseOrbit : MonoBehaviour {

	public Transform target; 
	public float distance = 30f;
	public float xSpeed = 250f;	
	public float ySpeed = 120f;
	
	public int yMinLimit = -20;
	public int yMaxLimit = 80;

	public int distanceMin = 3;
	public int distanceMax = 15;
	
	/// <summary>
	/// Start seeds these from the current rotation so the first frame does not snap the view.
	/// </summary>
	private float  x = 0f;
    private float  y = 0f;
    bool isDragging;
    Touch touch;
	public void  Start (){
	
		var angles = transform.eulerAngles;
		x = angles.y;
		y = angles.x;
		
		
		// Stops physics from turning the camera, since its rotation is set directly every frame.
		if (GetComponent<Rigidbody>())
			GetComponent<Rigidbody>().freezeRotation = true;
	}




    public void LateUpdate()
    {
        //- IF THERE IS NO TOUCH,SET THE ISDRAGGING TOUCH AS FALSE.

        if (Input.touchCount == 0)
        {
            isDragging = false;
        }
        else
        {
            isDragging = true;
        }


        if (target)
        {


            var l_Pos = Input.mousePosition;
            if (Input.GetButtonDown("MouseClick"))
            {
                // Skips all movement, including the position update, on the frame the "MouseClick"
                // button is pressed.
                return;
            }
            // With the default limits, the starting distance of 30 is clamped to 15 on the first
            // frame that has a target.
            distance = Mathf.Clamp(distance - Input.GetAxis("Mouse ScrollWheel") * 5, distanceMin, distanceMax);

            if (Input.GetJoystickNames().Length > 0)
            {
                distance = Mathf.Clamp(distance - Input.GetAxis("Vertical2") * 5, distanceMin, distanceMax);
            }

            var l_Rect = GUIHelper.screenRect(0.02f, 0.65f, 0.09f, 0.09f);
            float l_px = 22;
            float l_py = 30;

            if (Screen.width > 1200)
            {
                l_px = l_Rect.x + 88 + 4f;
                l_py = 60;
            }
            else if (Screen.width >= 800)
            {
                l_px = l_Rect.x + 44 + 2;
                l_py = 60;
            }

            else
            {
                l_px = l_Rect.x + 23;
                l_py = 30;
            }
            int l_wx = (Screen.width - 20) / 6;
            int l_wy = (Screen.height - 20) / 6;
            // Replaces the width-based l_py values set above with a sixth of the usable screen
            // height.
            l_py = l_wy;

            float l_wxx = 0;
            if (Screen.width > 1200)
            {
                l_wxx = Screen.width - (l_wx / 2);
            }
            else if (Screen.width >= 800)
            {
                l_wxx = Screen.width - (l_wx / 2);
            }

            else
            {
                l_wxx = Screen.width - (l_wx / 2);
            }
            // Example on a 1000 by 800 screen: l_wx is 980/6 = 163 and l_wxx is 1000 - 81 = 919,
            // while l_wy and l_py are 130 and l_wyy is 670. Rotation input therefore counts only
            // for pointer x between l_px and 919 and pointer y between 130 and 670.
            float l_wyy = Screen.height - (l_wy);
            if (l_Pos.x < l_px)
            {
                
            }
            else if (l_Pos.x > l_wxx)
            {
               
            }

            else if (l_Pos.y < Screen.height - l_wyy)
            {
                
            }
            else if (l_Pos.y > Screen.height - l_py)
            {
               
            }
            else
            {
                if (Input.touchCount == 1)
                {
                    if (Input.GetTouch(0).phase == TouchPhase.Moved)
                    {
                        if (isDragging)
                        {
                            touch = Input.GetTouch(0);
                            // Yaw steps are multiplied by distance, so the camera turns faster
                            // when it is farther out; touch uses half the mouse's 0.02 scale.
                            x += touch.deltaPosition.x * xSpeed * distance * 0.01f;
                            y -= touch.deltaPosition.y * ySpeed * 0.01f;
                        }
                        isDragging = true;
                    }
                }
                else if (Input.touchCount == 0)
                {
                    x += Input.GetAxis("Mouse X") * xSpeed * distance * 0.02f;
                    y -= Input.GetAxis("Mouse Y") * ySpeed * 0.02f;
                }
            }

            if (Input.GetJoystickNames().Length > 0)
            {
                x += Input.GetAxis("Horizontal") * xSpeed * distance * 0.02f;
                y -= Input.GetAxis("Vertical") * ySpeed * 0.02f;
            }
            y = ClampAngle(y, yMinLimit, yMaxLimit);

            var rotation = Quaternion.Euler(y, x, 0);
            // Places the camera distance units behind target along the rotated forward axis.
            var position = rotation * new Vector3(0.0f, 0.0f, -distance) + target.position;

            transform.position = position;
            transform.rotation = rotation;

        }

    }

    /// <summary>
    /// Wraps the angle by at most one turn and then clamps it; for example, -370 becomes -10 and
    /// 400 becomes 40 before the clamp to min and max.
    /// </summary>
    public static float ClampAngle (float angle, float min, float max) {
        if (angle < -360)
        {
            angle += 360;
        }
        if (angle > 360)
        {
            angle -= 360;
        }

        return Mathf.Clamp(angle, min, max);
    }
    public void OnCollisionEnter(Collision collision)
    {
        foreach (ContactPoint contact in collision.contacts)
        {

            Debug.Log(contact.thisCollider.name + " hit " + contact.otherCollider.name);
        }
    }
}
