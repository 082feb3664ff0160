/*
 * Orbits the camera around `target`, running after other updates each frame. Dragging with the
 * right mouse button turns yaw and pitch, with pitch held between `yMinLimit` and `yMaxLimit`. The
 * scroll wheel changes the distance within its limits. A line cast from the target pulls the
 * camera in when an untagged collider lies between them. `Awake` keeps a single instance alive
 * across scene loads through the static `persist` field, and `Start` seeds the angles from the
 * current rotation.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Mouse Orbit with zoom")]
public class MouseOrbitImproved : MonoBehaviour {
	
	public Transform target;
	public float distance = 5.0f;
	public float xSpeed = 120.0f;
	public float ySpeed = 120.0f;
	public float yMinLimit = -20f;
	public float yMaxLimit = 80f;
	public float distanceMin = .5f;
	public float distanceMax = 15f;

	/// <summary>
	/// `x` is the yaw and `y` is the pitch, both in degrees. They are accumulated every
	/// `LateUpdate` and fed to `Quaternion.Euler(y, x, 0)`.
	/// </summary>
	private float x = 0.0f;
	private float y = 0.0f;
	
	private bool middleclicked = false;
	/// <summary>
	/// Set on the right-button press and cleared on release. While it is false the mouse axes are
	/// zeroed, so the camera holds its angles.
	/// </summary>
	private bool rightclicked = false;
	
	[HideInInspector]
	public static MouseOrbitImproved persist;
	
	/// <summary>
	/// The first instance becomes `persist` and survives scene loads. Any later instance destroys
	/// its whole GameObject.
	/// </summary>
	void Awake()
	{
		if(persist == null)
		{
			DontDestroyOnLoad(gameObject);
			persist = this;
		}
		else if(persist != this)
		{
			Destroy(gameObject);
		}			
	}	
	
	// Use this for initialization
	void Start () {
	    // Euler y (yaw) goes into `x` and euler x (pitch) into `y`, so the first frame keeps the
	    // rotation already set.
	    Vector3 angles = transform.eulerAngles;
	    x = angles.y;
		y = angles.x;

		// Make the rigid body not change rotation
	   	if (rigidbody)
			rigidbody.freezeRotation = true;
	}
	
	void LateUpdate () {
		
		if (Input.GetMouseButtonDown (2))
			middleclicked = true;
		if (Input.GetMouseButtonUp (2))
			middleclicked = false;
		if (Input.GetMouseButtonDown (1))
			rightclicked = true;
		if (Input.GetMouseButtonUp (1))
			rightclicked = false;
		
		if (target) {
			
			float mouseX = Input.GetAxis("Mouse X");
			float mouseY = Input.GetAxis("Mouse Y");		
			
			if(rightclicked == false)
			{
				mouseX = 0;
				mouseY = 0;
			}
			
			// The yaw step grows with distance while the pitch step does not. For example, mouseX
			// 1, xSpeed 120 and distance 5 give 1*120*5*0.02 = 12 degrees, while mouseY 1 gives
			// 120*0.02 = 2.4 degrees of pitch.
			x += mouseX * xSpeed * distance * 0.02f;
			y -= mouseY * ySpeed * 0.02f;

	   		y = ClampAngle(y, yMinLimit, yMaxLimit);
	   
	     	Quaternion rotation = Quaternion.Euler(y, x, 0);

    		    	
	    	// The scroll axis is divided by 1000 before being clamped to `[distanceMin,
	    	// distanceMax]`.
	    	distance = Mathf.Clamp(distance - Input.GetAxis("Mouse ScrollWheel") / 1000, distanceMin, distanceMax);
			
			RaycastHit hit;
	    	// The cast runs to last frame's camera position. If the first hit is untagged,
	    	// distance becomes the hit distance minus 1, never below `distanceMin`. For example, a
	    	// hit at 4 gives 3. The new value is kept for later frames.
	    	if (Physics.Linecast (target.position, transform.position, out hit))
			{
				if(hit.transform.tag == "Untagged")
				{				
	    			distance = hit.distance - 1;
	    			if (distance < distanceMin)
	   					distance = distanceMin;
				}
			}
				// The offset along -Z, turned by `rotation`, puts the camera behind the target,
				// looking at it.
				Vector3 negDistance = new Vector3(0.0f, 0.0f, -distance);
	    	Vector3 position = rotation * negDistance + target.position;
			
	    	transform.rotation = rotation;
	    	transform.position = position;
		}
	}
	
	/// <summary>
	/// Only a single turn is removed, and only when the angle is past ±360. For example, 370
	/// becomes 10, which is then clamped into `[min, max]`.
	/// </summary>
	public static float ClampAngle (float angle, float min, float max) {
		if (angle < -360)
			angle += 360;
		if (angle > 360)
			angle -= 360;
		return Mathf.Clamp (angle, min, max);
	}
}
