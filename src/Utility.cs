using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shared user-interface constants and orientation helpers.
/// </summary>
public static class Utility
{
	public const string Version = "1.0";

	public static readonly Color UI_ENABLED_COLOR = Color.white;
	public static readonly Color UI_DISABLED_COLOR = new Color(0.4f, 0.4f, 0.4f, 1f);

	/// <summary>
	/// Scales x and y to nothing and leaves z alone, for animating flat sprites in and out.
	/// </summary>
	public static readonly Vector3 SCALE_ZERO_2D = new Vector3(0f, 0f, 1f);

	public static readonly Dictionary<bool, string> FRIENDLY_BOOL_NAMES = new Dictionary<bool, string> { { true, "Yes" }, { false, "No" } };

	/// <summary>
	/// Gravity as the device reports it when held upright in the given orientation.
	/// </summary>
	public static Vector2 DownForOrientation(ScreenOrientation orientation)
	{
		switch (orientation)
		{
		case ScreenOrientation.PortraitUpsideDown:
			return new Vector2(0f, 1f);
		case ScreenOrientation.LandscapeLeft:
			return new Vector2(-1f, 0f);
		case ScreenOrientation.LandscapeRight:
			return new Vector2(1f, 0f);
		default:
			return new Vector2(0f, -1f);
		}
	}

	/// <summary>
	/// The turn about z that carries the down of one orientation onto the down of the other.
	/// </summary>
	public static Quaternion RotationForOrientationChange(ScreenOrientation from, ScreenOrientation to)
	{
		return Quaternion.Euler(0f, 0f, DownAngle(to) - DownAngle(from));
	}

	static float DownAngle(ScreenOrientation orientation)
	{
		Vector2 down = DownForOrientation(orientation);
		return Mathf.Atan2(down.y, down.x) * Mathf.Rad2Deg;
	}
}
