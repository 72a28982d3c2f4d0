using UnityEngine;

/// <summary>
/// Axis-aligned box on the x-y plane for the platform collision. A class, so every holder sees
/// SetCenter and SetFromCollider change it in place.
/// </summary>
public class Rectangle {
	/// <summary>
	/// Boxes must cut into each other by more than this to overlap, so a box resting on a top, or
	/// off it by float rounding, does not count as inside the platform.
	/// </summary>
	private const float OverlapTolerance = 0.001f;
	private Vector2 center;
	private Vector2 size;
	public Rectangle(Vector2 center, Vector2 size) {
		this.center = center;
		this.size = size;
	}
	public Rectangle(float centerX, float centerY, float width, float height) : this(new Vector2(centerX, centerY), new Vector2(width, height)) {
	}
	public Vector2 Center { get { return center; } }
	public Vector2 Size { get { return size; } }
	public float Left { get { return center.x - size.x / 2; } }
	public float Right { get { return center.x + size.x / 2; } }
	public float Bottom { get { return center.y - size.y / 2; } }
	public float Top { get { return center.y + size.y / 2; } }
	public Vector2 TopLeft { get { return new Vector2(Left, Top); } }
	public Vector2 TopRight { get { return new Vector2(Right, Top); } }
	public Vector2 BottomLeft { get { return new Vector2(Left, Bottom); } }
	public Vector2 BottomRight { get { return new Vector2(Right, Bottom); } }
	public Vector2 TopCenter { get { return new Vector2(center.x, Top); } }
	public Vector2 BottomCenter { get { return new Vector2(center.x, Bottom); } }
	public Rectangle Clone() {
		return new Rectangle(center, size);
	}
	public void SetCenter(float x, float y) {
		center = new Vector2(x, y);
	}
	public bool Overlaps(Rectangle other) {
		return Left < other.Right - OverlapTolerance && other.Left < Right - OverlapTolerance
			&& Bottom < other.Top - OverlapTolerance && other.Bottom < Top - OverlapTolerance;
	}
	public void DrawGizmo() {
		Gizmos.DrawWireCube(center, size);
	}
	/// <summary>
	/// From the collider's world bounds.
	/// </summary>
	public static Rectangle GetRectangle(BoxCollider collider) {
		return new Rectangle(collider.bounds.center, collider.bounds.size);
	}
	public void SetFromCollider(BoxCollider collider) {
		center = collider.bounds.center;
		size = collider.bounds.size;
	}
}
