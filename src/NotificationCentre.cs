using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using IxlaVel.Gaming.Engine;
using UnityEngine;

/// <summary>
/// Routes notifications by name. Posting calls the method of that name on each live observer:
/// with no argument when it takes none, with the notification's data when it takes one. A method
/// returning IEnumerator runs as a coroutine on its observer.
/// </summary>
public class NotificationCentre : SingletonAuto<NotificationCentre>
{
	const BindingFlags MethodFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	Dictionary<string, List<Component>> observers = new Dictionary<string, List<Component>>();

	public void AddObserver(Component observer, string name)
	{
		List<Component> list;
		if (!observers.TryGetValue(name, out list))
		{
			list = new List<Component>();
			observers[name] = list;
		}
		if (!list.Contains(observer))
		{
			list.Add(observer);
		}
	}

	public void RemoveObserver(Component observer, string name)
	{
		List<Component> list;
		if (observers.TryGetValue(name, out list))
		{
			list.Remove(observer);
		}
	}

	public void PostNotification(Component sender, string name)
	{
		PostNotification(new Notification(sender, name));
	}

	public void PostNotification(Notification notification)
	{
		List<Component> list;
		if (!observers.TryGetValue(notification.Name, out list))
		{
			return;
		}
		// A copy, because the called methods may add or remove observers.
		foreach (Component observer in list.ToArray())
		{
			if (observer == null)
			{
				list.Remove(observer);
				continue;
			}
			object[] args;
			MethodInfo method = FindMethod(observer.GetType(), notification.Name, notification.Data, out args);
			if (method == null)
			{
				continue;
			}
			IEnumerator routine = method.Invoke(observer, args) as IEnumerator;
			if (routine != null)
			{
				((MonoBehaviour)observer).StartCoroutine(routine);
			}
		}
	}

	/// <summary>
	/// The method of that name best fitting the data: one parameter of the data's type; without
	/// data no parameter, else one with a default value or taking null; else no parameter.
	/// </summary>
	static MethodInfo FindMethod(Type type, string name, object data, out object[] args)
	{
		args = null;
		MethodInfo best = null;
		int bestRank = 0;
		for (Type t = type; t != null; t = t.BaseType)
		{
			foreach (MethodInfo m in t.GetMethods(MethodFlags))
			{
				if (m.Name != name)
				{
					continue;
				}
				ParameterInfo[] ps = m.GetParameters();
				int rank = 0;
				object[] mArgs = null;
				if (ps.Length == 0)
				{
					rank = data == null ? 3 : 1;
				}
				else if (ps.Length == 1)
				{
					Type pType = ps[0].ParameterType;
					if (data != null && pType.IsInstanceOfType(data))
					{
						rank = 3;
						mArgs = new object[] { data };
					}
					else if (data == null && ps[0].HasDefaultValue)
					{
						rank = 2;
						mArgs = new object[] { ps[0].DefaultValue };
					}
					else if (data == null && !pType.IsValueType)
					{
						rank = 2;
						mArgs = new object[] { null };
					}
				}
				if (rank > bestRank)
				{
					best = m;
					bestRank = rank;
					args = mArgs;
				}
			}
			if (best != null)
			{
				break;
			}
		}
		return best;
	}
}
