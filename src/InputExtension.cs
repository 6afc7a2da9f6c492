/*
 * Gives the mouse position as a Vector2 by dividing both pixel coordinates of Input.mousePosition
 * by the screen width.
 */
using UnityEngine;

public static class InputExtension
{
	public static Vector2 unescaledMousePosition
	{
		get
		{
			Vector3 mousePosition = Input.mousePosition;
			return new Vector2( mousePosition.x / Screen.width,
			                    mousePosition.y / Screen.width );
		}
	}
}
