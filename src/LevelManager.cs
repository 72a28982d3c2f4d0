/*
 * Finds levels by name in the shared LevelMetadatas level array, loads a level by index with the
 * screen orientation chosen by its type, and checks medal thresholds for infinite space.
 */
using UnityEngine;
using System;

[Serializable]
public class MedalDistances
{
    public int bronze = 0;
    public int silver = 0;
    public int gold = 0;
}

public static class LevelManager
{
    static LevelManager()
    {
        LastRequestedLevel = String.Empty;
    }

    public static string LastRequestedLevel { get; private set; }

    public static int IndexOf(string name)
    {
        // Scans from the end, so duplicate names yield the last match; -1 if none.
        for (var i = LevelMetadatas.Instance.levels.Length-1; 0 <= i; i--) {
            if (LevelMetadatas.Instance.levels[i].name == name) {
                return i;
            }
        }
        return -1;
    }

    public static bool Contains(string name)
    {
        return -1 != IndexOf(name);
    }

    public static LevelDetails LookupLevel(string name)
    {
        // An unknown name gives index -1, which throws IndexOutOfRangeException here.
        return LevelMetadatas.Instance.levels[IndexOf(name)];
    }

    public static void LoadLevel(int index)
    {
        try {
            var ld = LevelMetadatas.Instance.levels[index];
            ScreenRotationManager.Lock();
            Screen.orientation = (ld.type == LevelType.Space) ? ScreenRotationManager.preferredPortrait : ScreenRotationManager.preferredLandscape;
            LastRequestedLevel = ld.name;
            LoadingScene.Load(ld.name);
        }
        catch (IndexOutOfRangeException) {
            Debug.LogWarning(string.Format("Level {0} is not in manager.", index));
            Screen.orientation = ScreenRotationManager.preferredLandscape;
            LoadingScene.Load();
        }
    }

    public static bool CrossesMedal(int oldValue, int newValue)
    {
        var md = LevelMetadatas.Instance.infiniteSpace;
        // True if any threshold lies in (oldValue, newValue]: with bronze 100, 90 to 100 crosses,
        // 100 to 120 does not.
        return (oldValue < md.bronze && md.bronze <= newValue) ||
               (oldValue < md.silver && md.silver <= newValue) ||
               (oldValue < md.gold && md.gold <= newValue);
    }
}
