/*
 * Moves the camera across the ground plane each frame, using the input style copied at Awake from
 * the GameManager on the object tagged GameController. On desktop it scrolls when the cursor is in
 * a corner or within 3 pixels of a border. On mobile, one finger drags the view by keeping the
 * touched ground point under it. While the player is placing a building, that finger scrolls at
 * the screen edges instead. Update ends by clamping x and z between the two boundary transforms,
 * but an early return skips that clamp.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour
{
	private GameManager _manager;
	private UserInterface _userInterface;
	/// <summary>
	/// Read only in Awake, so later changes to the manager's inputType do not change how this
	/// camera behaves.
	/// </summary>
	private GameManager.InputStyleType _inputType;
	
	/// <summary>
	/// The final Mathf.Clamp calls use bountyStart's x and z as the minimum and bountyEnd's x and z
	/// as the maximum.
	/// </summary>
	public Transform bountyStart;
	public Transform bountyEnd;
	/// <summary>
	/// Only colliders on these layers count when a touch ray looks for the ground point to drag.
	/// </summary>
	public LayerMask layerToWalk;
	
	public float scrollSpeed = 5.0f;
	public float damping     = 2.0f;
	
	private Vector2 posStarted;
	/// <summary>
	/// World point hit under the start of the current touch; dragging keeps this point under the
	/// finger.
	/// </summary>
	private Vector3 positionOfMe;
	
	/// <summary>
	/// Set when a second finger touches; it blocks dragging and touch scrolling until a new single
	/// touch begins.
	/// </summary>
	private bool cancelCameraMovement;
	
	void Awake()
	{
		_manager       = GameObject.FindWithTag("GameController").GetComponent<GameManager>();
		_userInterface = _manager.gameObject.GetComponent<UserInterface>();
		_inputType     = _manager.inputType;
	}
	
	void Update ()
	{
		Vector3 pos = this.transform.position;
		
		switch (_inputType)
		{
			case GameManager.InputStyleType.desktop: {
				// Holding the left button ends Update at once, so this frame also skips the
				// boundary clamp.
				if (Input.GetMouseButton(0)) return;
			
				Vector3 workingMousePos = Input.mousePosition;
				// Flips y so that 0 is the top of the screen, matching the corner tests below.
				workingMousePos.y = Screen.height - workingMousePos.y;
				
				float spaceToController = 3f;				
				
				// The clamp turns a cursor outside the window into one exactly on the border, so
				// the corner equality tests can match.
				workingMousePos.x = Mathf.Clamp(workingMousePos.x, 0f, Screen.width);
				workingMousePos.y = Mathf.Clamp(workingMousePos.y, 0f, Screen.height);
				
				// Exact corners scroll one axis: top-left +z, bottom-right -z, top-right +x,
				// bottom-left -x. They are tested before the edge strips.
				if (workingMousePos.x == 0 && workingMousePos.y == 0)
			    {
					// The += adds scrollSpeed to pos.z before Lerp runs, while Lerp still starts
					// from the old value, so the result is old + scrollSpeed * t. With scrollSpeed
					// 5, damping 2 and a 0.016 s frame, t is 0.032 and the camera moves 0.16
					// units.
					pos.z = Mathf.Lerp (pos.z, pos.z+=scrollSpeed, damping * Time.deltaTime);
			    }
				else if (workingMousePos.x == Screen.width && workingMousePos.y == Screen.height)
				{
					pos.z = Mathf.Lerp (pos.z, pos.z-=scrollSpeed, damping * Time.deltaTime);
				}
				else if (workingMousePos.x == Screen.width && workingMousePos.y == 0)
				{
					pos.x = Mathf.Lerp (pos.x, pos.x+=scrollSpeed, damping * Time.deltaTime);
				}
				else if (workingMousePos.x == 0 && workingMousePos.y == Screen.height)
				{
					pos.x = Mathf.Lerp (pos.x, pos.x-=scrollSpeed, damping * Time.deltaTime);
				}
				else if (workingMousePos.x > Screen.width - spaceToController)
				{
					pos.x = Mathf.Lerp (pos.x, pos.x+=scrollSpeed, damping * Time.deltaTime);
					pos.z = Mathf.Lerp (pos.z, pos.z-=scrollSpeed, damping * Time.deltaTime);
				}
				else if (workingMousePos.x < spaceToController)
				{
					pos.x = Mathf.Lerp (pos.x, pos.x-=scrollSpeed, damping * Time.deltaTime);
					pos.z = Mathf.Lerp (pos.z, pos.z+=scrollSpeed, damping * Time.deltaTime);
				}
				else if (workingMousePos.y < spaceToController)
				{
					pos.x = Mathf.Lerp (pos.x, pos.x+=scrollSpeed, damping * Time.deltaTime);
					pos.z = Mathf.Lerp (pos.z, pos.z+=scrollSpeed, damping * Time.deltaTime);
				}
				else if (workingMousePos.y > Screen.height - spaceToController)
				{
					pos.x = Mathf.Lerp (pos.x, pos.x-=scrollSpeed, damping * Time.deltaTime);
					pos.z = Mathf.Lerp (pos.z, pos.z-=scrollSpeed, damping * Time.deltaTime);
				}
				
				this.transform.position = pos;
			} break;
						
			case GameManager.InputStyleType.mobile: {
				if (Input.touchCount == 1) {
					Touch touching = Input.GetTouch(0);
				
					RaycastHit hitting;
					
					if (touching.phase == TouchPhase.Began) {
						posStarted = touching.position;
						
						cancelCameraMovement = false;
						
					    Ray raying = camera.ScreenPointToRay(new Vector3(posStarted.x, posStarted.y, 0));
						// A starting touch that misses the walk layer ends the frame with no
						// movement and no clamp.
						if (Physics.Raycast(raying, out hitting, 100, layerToWalk)) {
							positionOfMe = hitting.point;
						} else return;
					}
				
					if (!cancelCameraMovement) {
						if (touching.phase == TouchPhase.Moved || touching.phase == TouchPhase.Stationary) {
							if (_manager.playerStatus != GameManager.PlayerStatusType.building) {
								// If the interface refuses input, nothing moves this frame.
								if (!_userInterface.mouseOrTouchPermission()) return;
								
								Vector3 lost = Vector3.zero;
								
								Ray raying = camera.ScreenPointToRay(new Vector3(touching.position.x, touching.position.y, 0));
								if (Physics.Raycast(raying, out hitting, 100, layerToWalk)) {
									lost = hitting.point;
								} else return;
							
								// Moves by the gap between the anchor and the point now under the
								// finger. With the anchor at x 10 and the finger over x 12, the
								// camera shifts -2 on x, bringing x 10 back under the finger.
								lost = this.transform.position + (positionOfMe - lost);
								this.transform.position = lost;
								
							}
						}						
						
						if (touching.phase == TouchPhase.Moved || touching.phase == TouchPhase.Stationary) {
							if (_manager.playerStatus == GameManager.PlayerStatusType.building) {
								if (!_userInterface.mouseOrTouchPermission()) return;
							
								// Same scheme as desktop, but the margin is eW(40) and
								// rectMenuBarGroup.y takes the place of the screen height as the
								// bottom limit.
								Vector2 cameraing = new Vector2(touching.position.x, touching.position.y);
								cameraing.y = Screen.height - cameraing.y;
							
								float fieldOfView = _userInterface.eW(40);
								
								float limitY = _userInterface.rectMenuBarGroup.y;
							
								if (cameraing.x == 0 && cameraing.y == 0)
						    	{
									pos.z = Mathf.Lerp (pos.z, pos.z+=scrollSpeed, damping * Time.deltaTime);
						    	}
								else if (cameraing.x == Screen.width && cameraing.y == limitY)
								{
									pos.z = Mathf.Lerp (pos.z, pos.z-=scrollSpeed, damping * Time.deltaTime);
								}
								else if (cameraing.x == Screen.width && cameraing.y == 0)
								{
									pos.x = Mathf.Lerp (pos.x, pos.x+=scrollSpeed, damping * Time.deltaTime);
								}
								else if (cameraing.x == 0 && cameraing.y == limitY)
								{
									pos.x = Mathf.Lerp (pos.x, pos.x-=scrollSpeed, damping * Time.deltaTime);
								}
								else if (cameraing.x > Screen.width - fieldOfView)
								{
									pos.x = Mathf.Lerp (pos.x, pos.x+=scrollSpeed, damping * Time.deltaTime);
									pos.z = Mathf.Lerp (pos.z, pos.z-=scrollSpeed, damping * Time.deltaTime);
								}
								else if (cameraing.x < fieldOfView)
								{
									pos.x = Mathf.Lerp (pos.x, pos.x-=scrollSpeed, damping * Time.deltaTime);
									pos.z = Mathf.Lerp (pos.z, pos.z+=scrollSpeed, damping * Time.deltaTime);
								}
								else if (cameraing.y < fieldOfView)
								{
									pos.x = Mathf.Lerp (pos.x, pos.x+=scrollSpeed, damping * Time.deltaTime);
									pos.z = Mathf.Lerp (pos.z, pos.z+=scrollSpeed, damping * Time.deltaTime);
								}
								else if (cameraing.y > limitY - fieldOfView)
								{
									pos.x = Mathf.Lerp (pos.x, pos.x-=scrollSpeed, damping * Time.deltaTime);
									pos.z = Mathf.Lerp (pos.z, pos.z-=scrollSpeed, damping * Time.deltaTime);
								}
							
								this.transform.position = pos;
							} 
						}
					}
				} else if (Input.touchCount >= 2) {
					// Stays set until a later single touch begins.
					cancelCameraMovement = true;
				}
			} break;
		}
		
		// Applied after both modes, so drags are also held inside the boundary box.
		Vector3 clampVector  = this.transform.position;
		clampVector.x        = Mathf.Clamp(clampVector.x, bountyStart.position.x, bountyEnd.position.x);
		clampVector.z        = Mathf.Clamp(clampVector.z, bountyStart.position.z, bountyEnd.position.z);
		this.transform.position = clampVector;
	}
}
