/*
 * Tests the game's Rectangle overlap rule, where touching edges do not count, and its
 * CollisionHandler landing a box body on a platform built from stub colliders.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CollisionTests
{
	[Fact]
	public void RectanglesTouchingAtAnEdgeDoNotOverlap()
	{
		Rectangle a = new Rectangle(0, 0, 2, 2);
		foreach (Vector2 side in new[] { new Vector2(1, 0), new Vector2(-1, 0), new Vector2(0, 1), new Vector2(0, -1) })
		{
			Assert.False(a.Overlaps(new Rectangle(side * 2, new Vector2(2, 2))));
			Assert.True(a.Overlaps(new Rectangle(side * 1.9f, new Vector2(2, 2))));
		}
		// An overlap of 0.1 in x is not enough when the edges only touch in y.
		Assert.False(a.Overlaps(new Rectangle(1.9f, 2, 2, 2)));
	}

	// A falling box: its collider moves with Position, as a creature's does.
	class Body : ICollidable
	{
		public BoxCollider box;
		public Rectangle BoundingBox { get { return Rectangle.GetRectangle(box); } }
		public Vector2 Position { get { return box.transform.position; } set { box.transform.position = value; } }
		public ICollection<Platform> Platforms { get; } = new List<Platform>();
	}

	static BoxCollider Box(string name, string tag, int layer, Vector3 at, Vector2 size)
	{
		GameObject g = new GameObject(name);
		if (tag != null) g.tag = tag;
		g.layer = layer;
		g.transform.position = at;
		BoxCollider b = g.AddComponent<BoxCollider>();
		b.size = new Vector3(size.x, size.y, 10);
		return b;
	}

	[Fact]
	public void FallingBodyLandsOnTopOfAPlatform()
	{
		EngineHost.Reset();
		// The ground is centred at y -1 with a height of 2, so its top is at 0. The body is at y 1
		// with a height of 1, so its bottom starts at 0.5.
		GameObject ground = Box("Ground", "Platform", LayerMask.NameToLayer("Platform"), new Vector3(0, -1, 0), new Vector2(20, 2)).gameObject;
		Body body = new Body { box = Box("Body", null, 0, new Vector3(0, 1, 0), new Vector2(1, 1)) };
		body.Platforms.Add(new Platform(ground));
		CollisionHandler handler = new CollisionHandler(body);
		// The first move would take the bottom to -0.2, so the handler must stop it at 0. The
		// second move starts in contact and must not sink it.
		handler.ApplyMovement(new Vector2(0, -0.7f));
		Assert.Equal(0f, body.BoundingBox.Bottom, 4);
		handler.ApplyMovement(new Vector2(0, -0.7f));
		Assert.Equal(0f, body.BoundingBox.Bottom, 4);
		Assert.True(handler.OnTop());
		Assert.Same(ground, handler.OnTopOfPlatform().Collider.gameObject);
	}
}
