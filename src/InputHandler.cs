/*
 * Turns left-mouse-button input into press, drag and release handling, raycasting from the GUI
 * camera against the UI layer to find the AbstractButtonScript under the pointer. The pressed
 * button is kept in the static beganButton and selected on press. It is unselected when the
 * pointer slides onto another collider or off the UI, or when an unselectOnSlide button is dragged
 * too far. ButtonUp fires only if the release lands on that same button. The static events fire
 * after this button handling, so listeners such as ModeChooser see the updated state.
 */
using UnityEngine;

public class InputHandler : MonoBehaviour {

	public delegate void BoolParamDelegate (bool value);
	public delegate void Vector3ParamDelegate (Vector3 value);


	public static event BoolParamDelegate OnTouchBegan;
	public static event BoolParamDelegate OnTouchEnded;
	public static event Vector3ParamDelegate OnTouchMoved;

	/// <summary>
	/// When false, Update ignores the mouse entirely, so no button calls or events fire;
	/// ModeChooser clears it during its launch animations.
	/// </summary>
	public static bool inputsEnabled = true;

	private Vector3 lastMousePos;

	public Camera guiCam;

	RaycastHit rayHit = new RaycastHit();
	Ray ray;

	string[] maskUI = new string[]{"UI"};
	LayerMask layerMask;

	/// <summary>
	/// Screen position of the latest press, the origin from which TouchMoved measures slide
	/// distance.
	/// </summary>
	Vector3 beganPosition = Vector3.zero;
	/// <summary>
	/// Set in Awake to a thirtieth of the GUI camera width, so a 1080-pixel camera gives
	/// 36 pixels of drag before a slide cancels a press.
	/// </summary>
	public float sensivity;
	/// <summary>
	/// ID of the touch that selected beganButton; the mouse path always passes 0.
	/// </summary>
	int beganButtonTouchID;

	/// <summary>
	/// Static so listeners can read which button the current press landed on; null when the press
	/// hit no button or the press was cancelled.
	/// </summary>
	public static AbstractButtonScript beganButton;
	/// <summary>
	/// Button under the pointer at the last release, or null if that release hit no UI collider.
	/// </summary>
	public static AbstractButtonScript endedButton;

	// Use this for initialization
	void Awake () {
		layerMask = LayerMask.GetMask (maskUI);
		sensivity = guiCam.pixelWidth / 30;
	}

	// Update is called once per frame
	void Update () {

		if (inputsEnabled) {
			
			// MOUSE POINTER
			if(Input.GetMouseButtonDown(0)){
				// The mouse is reported as touch ID 0, and lastMousePos is stored so later frames
				// can send per-frame deltas.
				TouchBegan(0, Input.mousePosition);
				lastMousePos = Input.mousePosition;
			}else if(Input.GetMouseButtonUp(0)){
				TouchEnded(0, Input.mousePosition);
			}else if(Input.GetMouseButton(0)){
				// Frames with the button held report the movement since the previous frame, not
				// since the press.
				TouchMoved(0, Input.mousePosition, Input.mousePosition - lastMousePos);
				lastMousePos = Input.mousePosition;
			}
		}
	}

	void TouchBegan(int ID, Vector3 position){
		
		beganPosition = position;

		ray = guiCam.ScreenPointToRay(position);

		// Only colliders on the UI layer count, up to the camera's far clip distance.
		bool isGUIHit = Physics.Raycast (ray, out rayHit, guiCam.farClipPlane, layerMask);
		// RAYCAST ON 2D CAMERA GUI
		if(isGUIHit){
			
			AbstractButtonScript newButton = rayHit.collider.GetComponent<AbstractButtonScript>

				();

			// ButtonDown goes to whatever button was hit, before the previous button is unselected
			// and the new one selected.
			if (newButton != null) {				
				newButton.ButtonDown ();
			}

			if (beganButton != null) {				
				beganButton.SetUnselected ();
			}

			beganButton = newButton;
			if (beganButton != null) {
				beganButton.SetSelected ();
			}

			beganButtonTouchID = ID;
		
		}else{
			
			if (beganButton != null) {				
				beganButton.SetUnselected ();
			}

			// A press on empty space drops any earlier selection.
			beganButton = null;
		}
		
		// Listeners run after beganButton is updated, so they see the button for this press.
		if (OnTouchBegan != null) {
			OnTouchBegan (isGUIHit);
		}
	}

	void TouchEnded(int ID, Vector3 position){

		ray = guiCam.ScreenPointToRay(position);

		bool isGUIHit = Physics.Raycast (ray, out rayHit, guiCam.farClipPlane, layerMask);
		// RAYCAST ON 2D CAMERA GUI
		if(isGUIHit) {
			
			AbstractButtonScript button = rayHit.collider.GetComponent<AbstractButtonScript>();
			
			// ButtonUp fires only when the release is over the button pressed by the same touch; a
			// release over anything else just unselects the pressed button.
			if(button != null
			   && button == beganButton
			   && beganButtonTouchID == ID) {
				
				button.SetUnselected();
				button.ButtonUp();
				
			} else if(beganButton != null
			   && beganButtonTouchID == ID) {
				
				beganButton.SetUnselected();
			}
			
			endedButton = button;

		} else {
			endedButton = null;

			if(beganButton != null
			   && beganButtonTouchID == ID) {
				
				beganButton.SetUnselected();
				
			}

		}
		
		if (OnTouchEnded != null) {
			OnTouchEnded (isGUIHit);
		}
	}
	
	void TouchMoved(int ID, Vector3 position, Vector3 deltaPosition){

		ray = guiCam.ScreenPointToRay(position);
		
		// For unselectOnSlide buttons, moving farther than sensivity from the press point cancels
		// the press, even while the pointer is still over the button.
		if (beganButton != null
		    && beganButton.unselectOnSlide
		    && Vector3.Magnitude(beganPosition - position) > sensivity) {

			beganButton.SetUnselected();
			beganButton = null;
		}


		bool isGUIHit = Physics.Raycast (ray, out rayHit, guiCam.farClipPlane, layerMask);

		// RAYCAST ON 2D CAMERA GUI
		if(isGUIHit) {
			
			AbstractButtonScript newButton = rayHit.collider.GetComponent<AbstractButtonScript>();
			
			// Sliding onto a different collider or off the UI also cancels the press, so a later
			// release cannot trigger ButtonUp.
			if(newButton == null
			   || newButton != beganButton) {
				
				if(beganButton != null
				   && beganButtonTouchID == ID) {
					
					beganButton.SetUnselected();
					beganButton = null;
				}
			}
		} else {

			if(beganButton != null
			   && beganButtonTouchID == ID) {
				
				beganButton.SetUnselected();
				beganButton = null;
			}
		}
		
		// Drag deltas are forwarded only when no press remains or the pressed button is not
		// unselectOnSlide; a held unselectOnSlide button still within range swallows them.
		if (beganButton == null || !beganButton.unselectOnSlide) {
			if (OnTouchMoved != null) {				
				OnTouchMoved (deltaPosition);
			}
		}
	}
}
