using System;

[Serializable]
public class AnimalSettings {


	public MovementSettings movement;
	public DistanceChecks distanceChecks;
	public PositionOffsets offsets;
	public RotationSettings rotation;
	
	[Serializable]
	public class MovementSettings{
		public float topSpeed;
		public float topPullSpeed;
		public float minSpeed;
		public float minSpeedRequired;
		public float topAccel; // the default acceleration when it needs to catch up quickly
		public float topDecel; // the default deceleration
		public float velThreshold; // the velocity difference between the current velocity and desired velocity required to be set to the desires value
		public float desiredVelThreshold; // the velocity difference to say if you want to set your desired velocity to the target;
		public float followAccel; // the normal acceleration when following the player
		public float followDecel; // the normal deceleration
		public float directionChangeThreshold; // the horizontal velocity required before the facing direction changes
	}
	
	[Serializable]
	public class DistanceChecks{
		public float returnCheckX;
		public float returnCheckY;
		public float followCheckX;
		public float followCheckY;
	}
	
	[Serializable]
	public class PositionOffsets{
		public float offsetX;
		public float offsetY;
		public float idleOffsetX;
		public float idleOffsetY;
		public float duckOffsetX;
		public float duckOffsetY;
		public float airOffsetX;
		public float airOffsetY;
	}
	[Serializable]
	public class RotationSettings{
		public float maxRotation;
		public float minRotationSpeed;
		public float maxRotationSpeed;
	}
}
