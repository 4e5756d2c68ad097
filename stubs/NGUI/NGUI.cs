// Stand-in for NGUI (Tasharen Entertainment's UI toolkit): the widgets, the text input, event delegates and NGUITools.screenSize.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public int width;
	public int height;
	public Color color = Color.white;
	public int depth;
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public string spriteName = "";
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UIInput : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	private string text = "";

	public string value
	{
		get { return text; }
		set
		{
			if (value == null)
				value = "";
			if (text == value)
				return;
			text = value;
			EventDelegate.Execute(onChange);
		}
	}
}

public class EventDelegate
{
	public delegate void Callback();

	private Callback callback;

	public EventDelegate(Callback call)
	{
		callback = call;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
			return;
		foreach (EventDelegate del in list.ToArray())
		{
			if (del != null && del.callback != null)
				del.callback();
		}
	}
}

public static class NGUITools
{
	public static Vector2 screenSize
	{
		// This stub always returns 1280 by 720, whereas NGUI reports the actual screen size.
		get { return new Vector2(1280f, 720f); }
	}
}
