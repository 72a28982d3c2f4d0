/*
 * Groups the player's tuning values into serializable nested classes, one per kind of movement. It
 * also derives launch speeds and arc times from those values using constant-acceleration
 * kinematics. The derived properties read gravity.acceleration together with jump or fly heights,
 * so all of these must be set before they are read.
 */
using UnityEngine;
using System;

[Serializable]
public class CAndWSettings
{
    // BasicMovement
    [Serializable]
    public class BasicMovement
    {
        public float runningSpeed;
        public float slidingSpeed;
        public float climbingSpeed;
        public float walkingSpeed;
    }

    [Serializable]
    public class Attack
    {
        public float speed;
        public float duration;
        public int chunks;
        public float chunksEmptiedPerSecond;
    }

    // Jump
    [Serializable]
    public class Jump
    {
        public float minHeight;
        public float maxHeight;
        public float wallJumpHeight;
        public float hopHeight;
    }

    // Fly
    [Serializable]
    public class Fly
    {
        public float inAirLaunchHeight;
        public int maxTaps;
    }

    [Serializable]
    public class Glide
    {
        public float maxHorizontalSpeed;
        public float horizontalAcceleration;
        public float maxFallingSpeed;
    }

    [Serializable]
    public class Duck
    {
        public float speed;
        public float maximumSpeed;
        public float minimumDuration;
        public float maxSpeedDuration;
        public float slowdownDuration;

        public float minimumSpeed;
    }

    // Gravity
    [Serializable]
    public class Gravity
    {
        public float acceleration;
        public float maxFallingSpeed;
    }

    [Serializable]
    public class Dive
    {
        public float speed;
    }

    public BasicMovement movement;
    public Attack attack;
    public Jump jump;
    public Fly fly;
    public Glide glide;
    public Duck duck;
    public Gravity gravity;
    public Dive dive;

    // calculated
    public double GroundJumpVerticalLaunchSpeed {
        // v = sqrt(2·g·h) is the upward speed that just reaches height h under gravity g. For
        // example, g = 20 and minHeight = 2.5 give sqrt(100) = 10.
        get { return Math.Sqrt(2 * gravity.acceleration * jump.minHeight); }
    }
    public double WallJumpVerticalLaunchSpeed {
        get { return Math.Sqrt(2 * gravity.acceleration * jump.wallJumpHeight); }
    }
    public double WallJumpArcTime {
        // Rising and falling back to launch height takes 2·v/g. With v = 10 and g = 20, the arc
        // lasts 1.
        get { return 2 * WallJumpVerticalLaunchSpeed / gravity.acceleration; }
    }
    public double HopVerticalLaunchSpeed {
        get { return Math.Sqrt(2 * gravity.acceleration * jump.hopHeight); }
    }
    public double FlapLaunchSpeed {
        // This uses the same formula as the ground jump, but with inAirLaunchHeight, and FlapTime
        // below derives its duration from it.
        get { return Math.Sqrt(2 * gravity.acceleration * fly.inAirLaunchHeight); }
    }
    public double FlapTime {
        get { return 2 * FlapLaunchSpeed / gravity.acceleration; }
    }
}
