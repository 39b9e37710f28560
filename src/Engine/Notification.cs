using UnityEngine;

namespace IxlaVel.Gaming.Engine
{
	/// <summary>
	/// A posted message: who sent it, its name (the method called on the observers) and its data
	/// (the argument of that method).
	/// </summary>
	public class Notification
	{
		public Component Sender;
		public string Name;
		public object Data;

		public Notification(Component sender, string name, object data = null)
		{
			Sender = sender;
			Name = name;
			Data = data;
		}
	}
}
