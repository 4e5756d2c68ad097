using System;
using UnityEngine;

public class GuiEventForwarder : MonoBehaviour
{
	public event Action<bool> OnUpdate;

	void OnPress(bool isPressed)	// Sent by NGUI when the widget is touched and released
	{
		if (null != OnUpdate)
		{
			OnUpdate(isPressed);
		}
	}
}
