using UnityEngine;

/// <summary>
/// Small helpers on UIToolkit objects: alpha and colour changes that keep the other channels,
/// 2D positioning that keeps the depth, equal touch offsets, and emptying a container.
/// </summary>
public static class UISpriteExtensions
{
	/// <summary>
	/// Removes every child from the container without destroying them; callers destroy what they
	/// own first.
	/// </summary>
	public static void Clear(this UIAbstractContainer container)
	{
		container.beginUpdates();
		while (container._children.Count > 0)
			container.removeChild(container._children[0], false);
		container.endUpdates();
	}

	public static void SetAlpha(this UIObject obj, float alpha)
	{
		Color color = obj.color;
		color.a = alpha;
		obj.color = color;
	}

	public static void SetBothOffsets(this UIButton button, UIEdgeOffsets offsets)
	{
		button.normalTouchOffsets = offsets;
		button.highlightedTouchOffsets = offsets;
	}

	public static void SetColorFormerAlpha(this UIObject obj, Color color)
	{
		color.a = obj.color.a;
		obj.color = color;
	}

	public static void SetPosition(this UIObject obj, Vector2 position)
	{
		obj.position = new Vector3(position.x, position.y, obj.position.z);
	}
}
