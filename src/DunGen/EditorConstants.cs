/*
 * Shared colours for a doorway's rectangle, its facing direction and its up direction.
 */
using UnityEngine;

namespace DunGen
{
	public static class EditorConstants
	{
		public static readonly Color DoorRectColour = Color.green;
		public static readonly Color DoorDirectionColour = new Color(0.39f, 0.58f, 0.93f);
		public static readonly Color DoorUpColour = Color.green;
	}
}
