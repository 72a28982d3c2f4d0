/*
 * Maps LevelEnvironment values to display names through a lazily loaded singleton asset. Instance
 * loads the Resources asset named FILE_NAME on first use, or creates a fresh instance holding the
 * default list if none exists.
 */
using System;
using System.Linq;
using UnityEngine;

public class FriendlyEnvironmentNames: ScriptableObject
{
    public const string FILE_NAME = "FriendlyEnvironmentNames";

    private static FriendlyEnvironmentNames s_Instance = null;

    public static FriendlyEnvironmentNames Instance
    {
        get
        {
            if (null == s_Instance)
            {
                s_Instance = Resources.Load<FriendlyEnvironmentNames>(FILE_NAME);
                if (null == s_Instance)
                {
                    s_Instance = ScriptableObject.CreateInstance<FriendlyEnvironmentNames>();
                }
            }
            return s_Instance;
        }
    }

    public EnvironmentNameAssociation[] friendlyNames =
    {
        new EnvironmentNameAssociation(LevelEnvironment.DarkForest, "Dark Forest"),
        new EnvironmentNameAssociation(LevelEnvironment.DarkCity, "Dark City"),
        new EnvironmentNameAssociation(LevelEnvironment.SandyCity, "Sandy City"),
        new EnvironmentNameAssociation(LevelEnvironment.TarPit, "Tar Pit")
    };

    public string this[LevelEnvironment environment]
    {
        get
        {
            var associations = from ena in friendlyNames where ena.environment == environment select ena;
            // Exactly one match returns its text. No match or a duplicate entry falls back to the
            // enum name; for example, two TarPit entries give TarPit.
            if (associations.Count() == 1)
            {
                return associations.Single().text;
            }

            return environment.ToString();
        }
    }
}
