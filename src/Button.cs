using IxlaVel.Gaming.Engine;
using UnityEngine;

/// <summary>
/// The framework's button. It reads the mouse itself (so it answers while InputHandler is off):
/// a press and a release on its collider, hit by a ray from the main camera on any layer (popups move theirs to "NoRender"), post
/// NotificationName with its Data, only while enabled and while GameEngine.CurrentLayer is
/// LayerName.
/// </summary>
public class Button : MonoBehaviour
{
	public string NotificationName;
	public string LayerName;
	public string Data;

	bool disabled;
	bool pressed;

	public void SetDisable(bool disable)
	{
		disabled = disable;
		pressed = false;
	}

	void OnDisable()
	{
		pressed = false;
	}

	void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			pressed = CanAnswer() && IsUnderMouse();
		}
		else if (Input.GetMouseButtonUp(0))
		{
			bool click = pressed && CanAnswer() && IsUnderMouse();
			pressed = false;
			if (click)
			{
				SingletonAuto<NotificationCentre>.Me.PostNotification(new Notification(this, NotificationName, new ButtonEventArgs(this, Data, gameObject)));
			}
		}
	}

	bool CanAnswer()
	{
		return !disabled && GameEngine.CurrentLayer == LayerName;
	}

	bool IsUnderMouse()
	{
		Camera cam = Camera.main;
		if (cam == null)
		{
			return false;
		}
		Ray ray = cam.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		return Physics.Raycast(ray, out hit, cam.farClipPlane, -1) && hit.collider.gameObject == gameObject;
	}
}
