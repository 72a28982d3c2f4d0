/*
 * The asset named FILE_NAME is loaded from Resources on the first access to Instance and then
 * cached. If the load returns null, the next access tries again.
 */
using UnityEngine;

public class LevelMetadatas : ScriptableObject
{
	public const string FILE_NAME = "LevelMetadatas";

	static LevelMetadatas s_instance;

	public static LevelMetadatas Instance
	{
		get
		{
			if ( null == s_instance )
				s_instance = Resources.Load<LevelMetadatas>( FILE_NAME );
			return s_instance;
		}
	}

	public MedalDistances infiniteSpace;
	public LevelDetails[] levels;
}
