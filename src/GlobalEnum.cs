/*
 * Shared enums and interfaces used across the game's players, animals, enemies and levels. They
 * cover directions, movement and status values, ability and damage types, and contracts for
 * killable, attackable, collidable and stackable objects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public enum AnimalDirection
{
    Left,
    Right,
}

public enum AnimalMovement
{
    Sitting,
    Following,
    Obtaining,
    Returning,
}

public enum AnimalSkin
{
    Standard,
    Special,
}

public enum AnimalStatus
{
    Sad,
    Happy,
    Fly,
    Death,
    Attacking,
}

public enum CollectibleAbility 
{
	Attack, 
	BigFlap, 
	Duck, 
	Flap, 
	Flutter, 
	Glide, 
	GoLeft, 
	AttackInAir, 
	WallHop, 
	CeilingClimb, 
	ClimbAttack,
	Dive,
}

/// <summary>
/// Passed to PlatformPlayer.Injure and Die by enemies such as CactusGooeyHurtBox and
/// GooMonsterSprite.
/// </summary>
public enum DamageElement
{
	Normal,
	Electric,
}

public interface IAIActivator
{
	bool UsePooling { get; set; }
	void Setup(GameObject obj);
}

public interface IAttackable
{
	bool UnderAttack(GameObject attacker);
}

public interface ICollidable
{
	Rectangle BoundingBox { get; }
    Vector2 Position { get; set; }
    ICollection<Platform> Platforms { get; }
}

interface IDestructable
{
	void Destroy();
}

/// <summary>
/// Implemented by Armadillo and CactusHierarchy.
/// </summary>
public interface IKillable
{
	bool Vulnerable { get; }
	void Die();
}

/// <summary>
/// Extends ICollidable with the objects stacked on this one and a check for whether it should start
/// falling.
/// </summary>
public interface IStackable : ICollidable
{
	ICollection<IStackable> Stackables { get; }
    bool onGround { get; }

    void TestForFalling();
}

public enum LevelEnvironment
{
	DarkForest,
	DarkCity,
	Moon,
	Desert,
	TarPit,
	SandyCity,
}

public enum LevelHidden
{
	None,
	Transmission,
	Heart,
	Collection,
}

public enum LevelType
{
    Platform,
    Space,
    Fall,
	Cutscene,
}

/// <summary>
/// Right is 0 here, while AnimalDirection.Left is 0, so the two enums cannot be converted by
/// integer cast.
/// </summary>
public enum PlayerDirection
{
	Right,
	Left,
}

public enum PlayerLocation
{
	OnGround,
	InAir,
}

public enum PlayerState
{
	Normal,
	Slowed,
	Quicksand
}

public enum PlayerStatus 
{
    Ducking, 
    Jumping, 
    Flying, 
    Falling, 
    Running, 
    Idle, 
    Sliding, 
    Attacking, 
    Hanging, 
    Rolling, 
    Glide,
    Climb,
    Walking,
    Hopping,
    CeilingClimbing,
    VerticalClimbAttacking,
    HorizontalClimbAttacking,
    FastFalling,
    Diving,
    StormWalking,
    QuicksandWalking,
    StormIdling,
}

public enum PlayerStormState
{
	None,         // Not phased with a storm
	With,         // Going WITH the storm
	Against,      // Going AGAINST the storm
}
