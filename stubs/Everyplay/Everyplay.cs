// Stand-in for the Everyplay replay plug-in: supported, keeps the face-cam state, the recording the game starts, pauses, resumes and stops with its metadata (logged), and uploads the last finished recording from the sharing modal.
using System.Collections.Generic;
using UnityEngine;

public static class Everyplay
{
	public delegate void FaceCamPermissionDelegate(bool granted);
	public delegate void UploadDidStartDelegate(int videoId);
	public enum FaceCamPreviewOrigin { TopLeft, BottomLeft, BottomRight }

	public static event FaceCamPermissionDelegate FaceCamRecordingPermission;
	public static event UploadDidStartDelegate UploadDidStart;

	static bool permission, session, recording, paused;
	static int videos;   // finished recordings; the last is the one shared
	static Dictionary<string, object> metadata, finishedMetadata;

	public static bool IsSupported() { return true; }
	public static bool IsSingleCoreDevice() { return System.Environment.ProcessorCount == 1; }

	// A new recording; its metadata starts empty.
	public static void StartRecording()
	{
		recording = true;
		paused = false;
		metadata = new Dictionary<string, object>();
		Debug.Log("Everyplay: recording started");
	}

	// Ends the recording: it becomes the finished video the sharing modal uploads.
	public static void StopRecording()
	{
		if (!recording) return;
		recording = false;
		finishedMetadata = metadata;
		Debug.Log("Everyplay: recording stopped, video " + ++videos + Listed(finishedMetadata));
	}

	public static void PauseRecording() { Pause(true); }
	public static void ResumeRecording() { Pause(false); }

	static void Pause(bool pause)
	{
		if (!recording || paused == pause) return;
		paused = pause;
		Debug.Log("Everyplay: recording " + (pause ? "paused" : "resumed"));
	}

	// Metadata goes with the recording made now (or the next one).
	public static void SetMetadata(string key, object value) { SetMetadata(new Dictionary<string, object> { { key, value } }); }

	public static void SetMetadata(Dictionary<string, object> values)
	{
		if (metadata == null) metadata = new Dictionary<string, object>();
		foreach (KeyValuePair<string, object> v in values) metadata[v.Key] = v.Value;
	}

	static string Listed(Dictionary<string, object> values)
	{
		string s = "";
		if (values != null)
			foreach (KeyValuePair<string, object> v in values) s += (s == "" ? " (" : ", ") + v.Key + "=" + v.Value;
		return s == "" ? "" : s + ")";
	}

	// The sharing modal uploads the last finished recording; with none, nothing is uploaded.
	public static void ShowSharingModal()
	{
		if (videos == 0) { Debug.Log("Everyplay: no finished recording to share"); return; }
		Debug.Log("Everyplay: sharing video " + videos + Listed(finishedMetadata));
		if (UploadDidStart != null) UploadDidStart(videos);
	}

	// The user grants the permission.
	public static void FaceCamRequestRecordingPermission()
	{
		permission = true;
		if (FaceCamRecordingPermission != null) FaceCamRecordingPermission(true);
	}

	public static bool FaceCamIsRecordingPermissionGranted() { return permission; }
	public static void FaceCamStartSession() { session = permission; }
	public static bool FaceCamIsSessionRunning() { return session; }
	public static void FaceCamSetAudioOnly(bool audioOnly) { }
	public static void FaceCamSetPreviewVisible(bool visible) { }
	public static void FaceCamSetPreviewOrigin(FaceCamPreviewOrigin origin) { }
	public static void FaceCamSetPreviewPositionX(int x) { }
	public static void FaceCamSetPreviewPositionY(int y) { }
	public static void FaceCamSetPreviewBorderWidth(int width) { }
	public static void FaceCamSetPreviewSideWidth(int width) { }
}
