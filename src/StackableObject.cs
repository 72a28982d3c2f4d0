using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A box that falls under gravity and rests on platforms and on other stackables. Its own
/// collider is the bind collider; a child StackableDetectorHelper fills Platforms and Stackables
/// with what it touches.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class StackableObject : MonoBehaviour, IStackable
{
	/// <summary>
	/// A bottom this close to a top counts as resting on it.
	/// </summary>
	private const float restTolerance = 0.01f;
	
	public float gravityAccel = -9.8f;
	public float terminalVelocity = -8;
	
	private BoxCollider _collider;
	private float fallSpeed;
	
	public Rectangle BoundingBox { get; private set; }
	public ICollection<Platform> Platforms { get; private set; }
	public ICollection<IStackable> Stackables { get; private set; }
	public CollisionHandler Handler { get; private set; }
	public bool onGround { get; private set; }
	
	public Vector2 Position
	{
		get { return transform.position; }
		set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
	}
	
	private void Awake()
	{
		Platforms = new HashSet<Platform>();
		Stackables = new HashSet<IStackable>();
		_collider = GetComponent<BoxCollider>();
		BoundingBox = Rectangle.GetRectangle(_collider);
		Handler = new CollisionHandler(this);
	}
	
	private void Update()
	{
		TestForFalling();
		if (onGround)
		{
			fallSpeed = 0;
			return;
		}
		
		fallSpeed = Mathf.Max(terminalVelocity, fallSpeed + gravityAccel * Time.deltaTime);
		float drop = fallSpeed * Time.deltaTime;
		// The handler only knows platforms, so the drop is first cut short at the top of a
		// stackable below.
		foreach (IStackable s in Stackables)
		{
			if (s != this && Beside(s.BoundingBox) && s.BoundingBox.Top <= BoundingBox.Bottom + restTolerance)
				drop = Mathf.Max(drop, s.BoundingBox.Top - BoundingBox.Bottom);
		}
		Handler.ApplyMovement(new Vector2(0, drop));
		BoundingBox.SetFromCollider(_collider);
	}
	
	public void TestForFalling()
	{
		BoundingBox.SetFromCollider(_collider);
		onGround = false;
		foreach (Platform p in Platforms)
			onGround |= RestsOn(p.Rectangle);
		foreach (IStackable s in Stackables)
			onGround |= s != this && RestsOn(s.BoundingBox);
	}
	
	private bool RestsOn(Rectangle r)
	{
		return Beside(r) && Mathf.Abs(BoundingBox.Bottom - r.Top) < restTolerance;
	}
	
	/// <summary>
	/// True when the boxes share some width.
	/// </summary>
	private bool Beside(Rectangle r)
	{
		return BoundingBox.Left < r.Right && r.Left < BoundingBox.Right;
	}
}
