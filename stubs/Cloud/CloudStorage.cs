// Stand-in for the platform's cloud storage (iCloud documents): keeps each file put there, with its save time, in a folder, by default "cloud" beside the saved data.
using System;
using System.IO;
using UnityEngine;

// Two data folders given one Folder share one cloud, as two devices of one player would.
public static class CloudStorage
{
	public static string Folder;   // null: the "cloud" folder in Application.persistentDataPath

	static string Dir { get { return Folder ?? Path.Combine(Application.persistentDataPath, "cloud"); } }

	// The kept copy of a file put under this name (it may not exist).
	public static string PathOf(string name)
	{
		return Path.Combine(Dir, name);
	}

	// Uploads a local file under its own name; the copy keeps the time the file was saved.
	public static void Put(string localPath)
	{
		Directory.CreateDirectory(Dir);
		string kept = PathOf(Path.GetFileName(localPath));
		File.Copy(localPath, kept, true);
		File.SetLastWriteTimeUtc(kept, File.GetLastWriteTimeUtc(localPath));
	}

	// When the kept copy was saved; DateTime.MinValue when nothing was put under this name.
	public static DateTime SavedAt(string name)
	{
		return File.Exists(PathOf(name)) ? File.GetLastWriteTimeUtc(PathOf(name)) : DateTime.MinValue;
	}
}
