/*
 * Serializable pairing of a LevelEnvironment value with display text; the constructor overwrites
 * the "Dark Forest" initializer.
 */
using System;

[Serializable]
public class EnvironmentNameAssociation
{
	public LevelEnvironment environment;
	public string           text = "Dark Forest";

	public EnvironmentNameAssociation( LevelEnvironment environment, string text )
	{
		this.environment = environment;
		this.text        = text;
	}
}
