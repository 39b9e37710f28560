using UnityEngine;

/// <summary>
/// What a Button posts with its notification: the sender, the button's data and its object.
/// </summary>
public class ButtonEventArgs
{
	public object Sender;
	public string Data;
	public GameObject Container;
	public GameObject ExtraGameObject;

	public ButtonEventArgs()
	{
	}

	public ButtonEventArgs(object sender, string data, GameObject container)
	{
		Sender = sender;
		Data = data;
		Container = container;
	}
}
