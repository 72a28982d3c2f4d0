/*
 * Resolves a proposed 2D displacement of an ICollidable against the platforms it currently
 * reports, then answers contact queries about the result. ApplyMovement trims the displacement
 * axis by axis using the edge-distance helpers. A nearly horizontal move may step up onto a
 * platform top, and corner raycasts run when no platform was recorded; the collidable is then
 * moved. The platforms recorded by the last move that recorded any are kept in
 * _collidingPlatforms, which the OnTop, OnLeftEdge, PastEdge and similar queries read. The
 * distance helpers measure from the collidable's current bounding box, so inside ApplyMovement
 * they measure from the position before the move.
 */
using System.Collections.Generic;
using UnityEngine;
public class CollisionHandler {
    /// <summary>
    /// Multiplier of the collidable's width that gives the "near" tolerance; at 1.0, a box 0.8 wide
    /// counts as near any edge within 0.8 units.
    /// </summary>
    private const float ClosenessFactor = 1.0f;
    /// <summary>
    /// Degrees: a move within 10 degrees of pure left or right takes the step-up path in
    /// ApplyMovement.
    /// </summary>
    private const float consideredHorizontal = 10f;
    private static readonly int platformLayer = LayerMask.NameToLayer("Platform");
    /// <summary>
    /// Bit mask that selects only the Platform layer for raycasts.
    /// </summary>
    private static readonly int platformLayerMask = (1 << platformLayer); 
    /// <summary>
    /// Flags for the four bounding-box corners, with each side value combining two corners. none is
    /// the complement of the four corner bits, so after OR-ing sides into it, a corner bit is set
    /// only if a side containing that corner was added.
    /// </summary>
    private enum CornerTest { topRight = 1 << 0, bottomRight = 1 << 1, bottomLeft = 1 << 2, 
        topLeft = 1 << 3, top = topRight | topLeft, bottom = bottomRight | bottomLeft, 
        left = topLeft | bottomLeft, right = topRight | bottomRight, all = top | bottom, none = ~all }

	private ICollidable _collidable;
    /// <summary>
    /// Platforms recorded by the most recent ApplyMovement that recorded any; it starts empty, so
    /// the queries below see no contacts until such a move happens.
    /// </summary>
    private ICollection<Platform> _collidingPlatforms;
	
	public CollisionHandler(ICollidable collidable) {
		_collidable = collidable;
		_collidingPlatforms = new LinkedList<Platform>();
	}
	/// <summary>
	/// Platform that last limited vertical movement or was stepped onto; each ApplyMovement that
	/// finds none resets it to null.
	/// </summary>
	public Platform VerticalBlocking { get; private set; }
	/// <summary>
	/// Trims the proposed displacement so the box does not enter platforms, then adds the result to
	/// the collidable's position. Sliding platforms are ignored throughout. A per-axis trim
	/// replaces a component only when its magnitude is smaller, so the smallest allowed move on
	/// each axis wins across all platforms.
	/// </summary>
	public void ApplyMovement(Vector2 adjustment) {
        Rectangle originalRectangle = _collidable.BoundingBox;
        // Box after the full move, used in the horizontal path to find which platforms the move
        // would touch at all.
        Rectangle modifiedRectangle = new Rectangle(originalRectangle.Center + adjustment, originalRectangle.Size);
        // Boxes moved along one axis only, so x and y can be tested and clamped independently.
        Rectangle horizontalRectangle = originalRectangle.Clone();
        Rectangle verticalRectangle = originalRectangle.Clone();
        horizontalRectangle.SetCenter(originalRectangle.Center.x + adjustment.x, originalRectangle.Center.y);
        verticalRectangle.SetCenter(originalRectangle.Center.x, originalRectangle.Center.y + adjustment.y);

        // Platforms that actually trimmed or supported the move; this list becomes
        // _collidingPlatforms if it is nonempty.
        LinkedList<Platform> collisionPlatforms = new LinkedList<Platform>();
        Platform verticalBlocking = null;

        if (NearlyHorizontal(adjustment)) {
            // Stays true only while each overlapping platform met so far is one whose top the box
            // is near. The first platform that is not, or a step-up that would collide with
            // another platform, switches the rest of the loop to plain per-axis clamping.
            bool clampHorizontallyToPlatform = true;
            foreach (Platform platform in _collidable.Platforms) {
                if (platform.IsSliding()) continue;
                if (modifiedRectangle.Overlaps(platform.Rectangle)) {
                    if (clampHorizontallyToPlatform) {
                        // NearTop compares the box's current bottom with the platform top within
                        // the width tolerance, for example a bottom of 1.2 and a top of 1.0 on a
                        // box 0.8 wide.
                        if (NearTop(platform)) {
                            // clamp is the vertical offset that puts the current bottom on the
                            // platform top. With bottom 1.2 and top 1.0, ClampToVerticalEdge gives
                            // 0.2, so clamp is -0.2; with bottom 0.9 it gives -0.1, so clamp is
                            // 0.1, a step up.
                            float clamp = -ClampToVerticalEdge(platform);
                            Rectangle clampedRect = new Rectangle(
                                modifiedRectangle.Center.x, originalRectangle.Center.y + clamp,
                                modifiedRectangle.Size.x, modifiedRectangle.Size.y);
                            // The step is taken only if the box, moved horizontally and set on
                            // that top, overlaps no non-sliding platform.
                            foreach (Platform p in _collidable.Platforms) {
                                if (p.IsSliding()) continue;
                                if (clampedRect.Overlaps(p.Rectangle)) {
                                    clampHorizontallyToPlatform = false;
                                    break;
                                }
                            }
                            // This only raises the vertical move, never lowers it: for example, an
                            // adjustment.y of -0.05 with a clamp of 0.1 becomes 0.1, lifting the
                            // box onto the platform.
                            if (clampHorizontallyToPlatform && clamp > adjustment.y) {
                                adjustment.y = clamp;
                                verticalBlocking = platform;
                                collisionPlatforms.AddLast(platform);
                            } else if (Mathf.Approximately(clamp, adjustment.y)) {
                                collisionPlatforms.AddLast(platform);
                            }
                        } else {
                            // A platform that is not a near top stops any further step-up attempts
                            // in this loop and is clamped per axis instead.
                            clampHorizontallyToPlatform = false;
                        }
                    }
                    if (!clampHorizontallyToPlatform) {
                        bool collided = false;
                        if (horizontalRectangle.Overlaps(platform.Rectangle)) {
                            // ClampToHorizontalEdge returns 0 unless the box is near a side and
                            // below the top, and 0 is smaller than any nonzero x move, so such an
                            // overlap stops horizontal motion. Example: right side 4.8, platform
                            // left 5.0, x move 0.5 gives a distance of -0.2 and a clamp of 0.2, so
                            // the move is trimmed to 0.2 and the box ends flush.
                            float clamp = -ClampToHorizontalEdge(platform);
                            if (Mathf.Abs(clamp) < Mathf.Abs(adjustment.x)) {
                                adjustment.x = clamp;
                                collided = true;
                            }
                        }
                        if (verticalRectangle.Overlaps(platform.Rectangle)) {
                            // The same rule applies vertically: a bottom of 1.3 above a top at 1.0
                            // with a y move of -0.5 gives a clamp of -0.3, so the box lands on the
                            // top. verticalBlocking follows whichever platform set the smallest y.
                            float clamp = -ClampToVerticalEdge(platform);
                            if (Mathf.Abs(clamp) < Mathf.Abs(adjustment.y)) {
                                adjustment.y = clamp;
                                collided = true;
                                verticalBlocking = platform;
                            }
                        }
                        if (collided) {
                            collisionPlatforms.AddLast(platform);
                        }
                    }
                }
            }
        } else {
            // Steeper moves skip the step-up and clamp each axis against every overlapping
            // platform.
            foreach (Platform platform in _collidable.Platforms) {
                if (platform.IsSliding()) continue;
                bool collided = false;
                if (horizontalRectangle.Overlaps(platform.Rectangle)) {
                    float clamp = -ClampToHorizontalEdge(platform);
                    if (Mathf.Abs(clamp) < Mathf.Abs(adjustment.x)) {
                        adjustment.x = clamp;
                        collided = true;
                    }
                }
                if (verticalRectangle.Overlaps(platform.Rectangle)) {
                    float clamp = -ClampToVerticalEdge(platform);
                    if (Mathf.Abs(clamp) < Mathf.Abs(adjustment.y)) {
                        adjustment.y = clamp;
                        collided = true;
                        verticalBlocking = platform;
                    }
                }
                if (collided) {
                    collisionPlatforms.AddLast(platform);
                }
            }
        }

        // handle corner cases...
        if (collisionPlatforms.Count == 0) {
            // Ray length is the displacement before any corner trims; later rays use the trimmed
            // direction but keep this original length.
            float adjustmentMagnitude = adjustment.magnitude;
            CornerTest cornerTest = CornerTest.none;
            // Moving right sets both right corners and moving up sets both top corners, so a ray
            // is cast from each corner on a leading side; a move up and right casts from topRight,
            // topLeft and bottomRight.
            if (adjustment.x > 0) {
                cornerTest |= CornerTest.right;
            } else if (adjustment.x < 0) {
                cornerTest |= CornerTest.left;
            }
            if (adjustment.y > 0) {
                cornerTest |= CornerTest.top;
            } else if (adjustment.y < 0) {
                cornerTest |= CornerTest.bottom;
            }

            RaycastHit hit;

            // Each ray starts at a corner of the current box, and the hit point minus that corner
            // gives how far the corner can travel on each axis. An axis is trimmed only if the hit
            // surface faces along it and the distance is shorter than the current move.
            if ((cornerTest & CornerTest.topRight) == CornerTest.topRight &&
                Physics.Raycast(_collidable.BoundingBox.TopRight, adjustment, out hit, adjustmentMagnitude, platformLayerMask)) {
                Vector2 horizontalAndVerticalDistance = (Vector2) hit.point - _collidable.BoundingBox.TopRight;
                // Example: a ray from (2, 3) hitting (2.4, 3.1) with normal (-1, 0) cuts x to 0.4
                // if the move was larger and leaves y alone.
                if (hit.normal.x != 0 && Mathf.Abs(horizontalAndVerticalDistance.x) < Mathf.Abs(adjustment.x)) {
                    adjustment.x = horizontalAndVerticalDistance.x;
                }
                if (hit.normal.y != 0 && Mathf.Abs(horizontalAndVerticalDistance.y) < Mathf.Abs(adjustment.y)) {
                    adjustment.y = horizontalAndVerticalDistance.y;
                }
            }
            // Cast along the adjustment as already trimmed by the top-right ray, if that ray ran.
            if ((cornerTest & CornerTest.topLeft) == CornerTest.topLeft &&
                Physics.Raycast(_collidable.BoundingBox.TopLeft, adjustment, out hit, adjustmentMagnitude, platformLayerMask)) {
                Vector2 horizontalAndVerticalDistance = (Vector2) hit.point - _collidable.BoundingBox.TopLeft;
                if (hit.normal.x != 0 && Mathf.Abs(horizontalAndVerticalDistance.x) < Mathf.Abs(adjustment.x)) {
                    adjustment.x = horizontalAndVerticalDistance.x;
                }
                if (hit.normal.y != 0 && Mathf.Abs(horizontalAndVerticalDistance.y) < Mathf.Abs(adjustment.y)) {
                    adjustment.y = horizontalAndVerticalDistance.y;
                }
            }
            if ((cornerTest & CornerTest.bottomLeft) == CornerTest.bottomLeft &&
                Physics.Raycast(_collidable.BoundingBox.BottomLeft, adjustment, out hit, adjustmentMagnitude, platformLayerMask)) {
                Vector2 horizontalAndVerticalDistance = (Vector2) hit.point - _collidable.BoundingBox.BottomLeft;
                if (hit.normal.x != 0 && Mathf.Abs(horizontalAndVerticalDistance.x) < Mathf.Abs(adjustment.x)) {
                    adjustment.x = horizontalAndVerticalDistance.x;
                }
                if (hit.normal.y != 0 && Mathf.Abs(horizontalAndVerticalDistance.y) < Mathf.Abs(adjustment.y)) {
                    adjustment.y = horizontalAndVerticalDistance.y;
                }
            }
            if ((cornerTest & CornerTest.bottomRight) == CornerTest.bottomRight &&
                Physics.Raycast(_collidable.BoundingBox.BottomRight, adjustment, out hit, adjustmentMagnitude, platformLayerMask)) {
                Vector2 horizontalAndVerticalDistance = (Vector2) hit.point - _collidable.BoundingBox.BottomRight;
                if (hit.normal.x != 0 && Mathf.Abs(horizontalAndVerticalDistance.x) < Mathf.Abs(adjustment.x)) {
                    adjustment.x = horizontalAndVerticalDistance.x;
                }
                if (hit.normal.y != 0 && Mathf.Abs(horizontalAndVerticalDistance.y) < Mathf.Abs(adjustment.y)) {
                    adjustment.y = horizontalAndVerticalDistance.y;
                }
            }
        }
        // A move that records nothing leaves the previous contacts in place, so the queries keep
        // reporting the last recorded ones.
        if (collisionPlatforms.Count > 0) {
            _collidingPlatforms = collisionPlatforms;
        }
        VerticalBlocking = verticalBlocking;
        // The trimmed displacement is applied here, and later queries measure from the new box.
        _collidable.Position += adjustment;
	}
	/// <summary>
	/// Returns the signed distance to whichever platform side the box is near, checking the
	/// platform's left side first, or 0 when the box is near neither side or is not below the top.
	/// </summary>
	public float ClampToHorizontalEdge(Platform platform) {
		if (NearLeftEdge(platform) && BelowTop(platform)) {
			return DistanceToPlatformLeftEdge(platform);
		} else if (NearRightEdge(platform) && BelowTop(platform)) {
			return DistanceToPlatformRightEdge(platform);
		} else {
			return 0;
		}
	}
	/// <summary>
	/// Returns bottom minus top when the box is near the top and not wholly beside the platform,
	/// else top minus bottom when it is near the underside, else 0. Callers negate the result to
	/// get the move that brings the box flush.
	/// </summary>
	public float ClampToVerticalEdge(Platform platform) {
		if (NearTop(platform) && !PastEdge(platform)) {
			return DistanceToPlatformTop(platform);
		} else if (NearBottom(platform)) {
			return DistanceToPlatformBottom(platform);
		} else {
            return 0;
        }
	}
	public bool NearRightEdge(Platform platform) {
		return Mathf.Abs(DistanceToPlatformRightEdge(platform)) < Tolerence();
	}
	public bool NearLeftEdge(Platform platform) {
		return Mathf.Abs(DistanceToPlatformLeftEdge(platform)) < Tolerence();
	}
	public bool NearEdge(Platform platform) {
		return NearRightEdge(platform) || NearLeftEdge(platform);
	}
    /// <summary>
    /// True when the box lies wholly left or wholly right of the platform.
    /// </summary>
    public bool PastEdge(Platform platform) {
        return PastLeftEdge(platform) || PastRightEdge(platform);
    }
    /// <summary>
    /// True when every recorded contact is past its edge, and also when there are no contacts.
    /// </summary>
    public bool PastEdge() {
        foreach (Platform platform in _collidingPlatforms) {
            if (!PastEdge(platform)) {
                return false;
            }
        }
        return true;
    }
    public bool PastLeftEdge(Platform platform) {
        return _collidable.BoundingBox.Right < platform.Rectangle.Left;
    }
    public bool PastRightEdge(Platform platform) {
        return _collidable.BoundingBox.Left > platform.Rectangle.Right;
    }
	/// <summary>
	/// True when the box's left side sits on the platform's right side. Mathf.Approximately allows
	/// only float rounding error, so the contact must be essentially exact.
	/// </summary>
	public bool OnRightEdge(Platform platform) {
		return Mathf.Approximately(_collidable.BoundingBox.Left, platform.Rectangle.Right);
	}
	public bool OnRightEdge() {
		return AgainstRightEdgeOfPlatform() != null;
	}
	/// <summary>
	/// Returns the first recorded contact whose right side the box's left side touches, or null.
	/// </summary>
	public Platform AgainstRightEdgeOfPlatform() {
		foreach (Platform platform in _collidingPlatforms) {
			if (OnRightEdge(platform)) {
				return platform;
			}
		}
		return null;
	}
	public bool OnLeftEdge(Platform platform) {
		return Mathf.Approximately(_collidable.BoundingBox.Right, platform.Rectangle.Left);
	}
	public bool OnLeftEdge() {
		return OnLeftEdgeOfPlatform() != null;
	}
	public Platform OnLeftEdgeOfPlatform() {
		foreach (Platform platform in _collidingPlatforms) {
			if (OnLeftEdge(platform)) {
				return platform;
			}
		}
		return null;
	}
	/// <summary>
	/// Positive when the box's left side is to the right of the platform's right side.
	/// </summary>
	private float DistanceToPlatformRightEdge(Platform platform) {
        return _collidable.BoundingBox.Left - platform.Rectangle.Right;
	}
	/// <summary>
	/// Negative while the box's right side is still left of the platform's left side.
	/// </summary>
	private float DistanceToPlatformLeftEdge(Platform platform) {
        return _collidable.BoundingBox.Right - platform.Rectangle.Left;
	}
	public bool NearTop(Platform platform) {
		return Mathf.Abs(DistanceToPlatformTop(platform)) < Tolerence();
	}
	public bool NearBottom(Platform platform) {
		return Mathf.Abs(DistanceToPlatformBottom(platform)) < Tolerence();
	}
	public bool OnTop() {
		return OnTopOfPlatform() != null;
	}
	/// <summary>
	/// Returns the first recorded contact whose top the box's bottom rests on exactly, or null.
	/// </summary>
	public Platform OnTopOfPlatform() {
		foreach (Platform platform in _collidingPlatforms) {
			if (Mathf.Approximately(_collidable.BoundingBox.Bottom, platform.Rectangle.Top)) {
				return platform;
			}
		}
		return null;
	}
	/// <summary>
	/// Returns the first recorded contact whose underside the box's top touches exactly, or null.
	/// </summary>
	public Platform OnBottomOfPlatform() {
		foreach (Platform platform in _collidingPlatforms) {
			if (Mathf.Approximately(_collidable.BoundingBox.Top, platform.Rectangle.Bottom)) {
				return platform;
			}
		}
		return null;
	}
	public bool CheckOnBottom(Platform platform) {
		return Mathf.Approximately(_collidable.BoundingBox.Top, platform.Rectangle.Bottom);
	}
	public bool CheckOnBottom() {
		foreach (Platform platform in _collidingPlatforms) {
			if (CheckOnBottom(platform)) {
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// True when the box's bottom is lower than the platform top.
	/// </summary>
	public bool BelowTop(Platform platform) {
		return _collidable.BoundingBox.Bottom < platform.Rectangle.Top;
	}
	public bool BelowBottom(Platform platform) {
		return _collidable.BoundingBox.Top < platform.Rectangle.Bottom;
	}
	/// <summary>
	/// True when the box's bottom is at or above the top of every recorded contact, and also when
	/// there are no contacts.
	/// </summary>
	public bool AboveTop() {
		foreach (Platform platform in _collidingPlatforms) {
			if (_collidable.BoundingBox.Bottom < platform.Rectangle.Top) {
				return false;
			}
		}
        return true;
	}
	/// <summary>
	/// Positive while the box is above the platform top, and 0 when it rests on it.
	/// </summary>
	private float DistanceToPlatformTop(Platform platform) {
		return _collidable.BoundingBox.Bottom - platform.Rectangle.Top;
	}
	private float DistanceToPlatformBottom(Platform platform) {
		return _collidable.BoundingBox.Top - platform.Rectangle.Bottom;
	}
	/// <summary>
	/// Width is also used for vertical nearness, so a tall, narrow box gets a small vertical
	/// tolerance.
	/// </summary>
	private float Tolerence() {
		return _collidable.BoundingBox.Size.x * ClosenessFactor;
	}
    /// <summary>
    /// True if a recorded contact is tagged climbable and the box is exactly against one of its
    /// sides.
    /// </summary>
    public bool ClimbablePlatform() {
        foreach (Platform platform in _collidingPlatforms) {
            if (platform.isClimbable()) {
                if (OnRightEdge(platform) || OnLeftEdge(platform)) {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Returns the first recorded contact tagged ceiling-climbable whose underside the box's top
    /// touches, or null.
    /// </summary>
    public Platform CeilingClimbablePlatform() {
        foreach (Platform platform in _collidingPlatforms) {
            if (platform.IsCeilingClimbable() && CheckOnBottom(platform)) {
                return platform;
            }
        }
        return null;
    }
    /// <summary>
    /// Membership goes through Platform.Equals, which compares the underlying GameObjects.
    /// </summary>
    public bool IsColliding(Platform p) {
        return _collidingPlatforms.Contains (p);
    }
	/// <summary>
	/// True when neither top corner has a Platform-layer hit within distance straight up.
	/// </summary>
	public bool RaycastCheckClearanceAbove(float distance) {
		return !Physics.Raycast(_collidable.BoundingBox.TopLeft, Vector3.up, distance, platformLayerMask)
			&& !Physics.Raycast(_collidable.BoundingBox.TopRight, Vector3.up, distance, platformLayerMask);
	}
	/// <summary>
	/// Returns the distance to the nearest hit to the left or right from the top and bottom
	/// centres, capped at distance. The layer mask comes from the first platform the collidable
	/// reports; if there is none, the full distance is returned without casting.
	/// </summary>
	public float RaycastGetHroizontalClearanceFromMiddle(float distance, PlayerDirection direction) {
		RaycastHit hitInfo;
		IEnumerator<Platform> platforms = _collidable.Platforms.GetEnumerator ();
		if (platforms.MoveNext ()) {
			int sign = direction == PlayerDirection.Left ? -1 : 1;
			int layerMask = 1 << platforms.Current.Collider.gameObject.layer;
			if (Physics.Raycast (_collidable.BoundingBox.TopCenter, sign * Vector3.right, out hitInfo, distance, layerMask)) {
				float distanceTop = hitInfo.distance;
				if (Physics.Raycast (_collidable.BoundingBox.BottomCenter, sign * Vector3.right, out hitInfo, distance, layerMask)) {
					return Mathf.Min (distanceTop, hitInfo.distance);
				} else {
					return distanceTop;
				}
			} else if (Physics.Raycast (_collidable.BoundingBox.BottomCenter, sign * Vector3.right, out hitInfo, distance, layerMask)) {
				return hitInfo.distance;
			} else {
				return distance;
			}
		} else {
			return distance;
		}
	}
    /// <summary>
    /// Vector2.Angle is unsigned, so this accepts directions within 10 degrees of either
    /// horizontal: (1, 0.1) is about 5.7 degrees and qualifies, while (1, 0.2) at about 11.3
    /// degrees does not.
    /// </summary>
    private static bool NearlyHorizontal(Vector2 v) {
        return Mathf.Abs(Vector2.Angle(Vector2.right, v)) < consideredHorizontal
            || Mathf.Abs(Vector2.Angle(-Vector2.right, v)) < consideredHorizontal;
    }
}
