/*
 * Serializable pairing of a LevelEnvironment value with a Unity Sprite, both set by the
 * constructor.
 */
using UnityEngine;
using System;

[Serializable]
public class EnvironmentSpriteAssociation
{
	public LevelEnvironment Environment;
	public Sprite Sprite;

	public EnvironmentSpriteAssociation( LevelEnvironment environment, Sprite sprite )
	{
		this.Environment = environment;
		this.Sprite = sprite;
	}
}
