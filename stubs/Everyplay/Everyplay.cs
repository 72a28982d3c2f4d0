// Stand-in for the Everyplay replay plug-in: supported, keeps the face-cam state and raises its events; nothing is recorded or uploaded.
using System.Collections.Generic;
using UnityEngine;

public static class Everyplay
{
	public delegate void FaceCamPermissionDelegate(bool granted);
	public delegate void UploadDidStartDelegate(int videoId);
	public enum FaceCamPreviewOrigin { TopLeft, BottomLeft, BottomRight }

	public static event FaceCamPermissionDelegate FaceCamRecordingPermission;
	public static event UploadDidStartDelegate UploadDidStart;

	static bool permission, session;
	static int videos;

	public static bool IsSupported() { return true; }
	public static bool IsSingleCoreDevice() { return System.Environment.ProcessorCount == 1; }

	public static void StartRecording() { }
	public static void StopRecording() { }
	public static void PauseRecording() { }
	public static void ResumeRecording() { }
	public static void SetMetadata(string key, object value) { }
	public static void SetMetadata(Dictionary<string, object> values) { }

	// The sharing modal's upload starts at once with a new video id.
	public static void ShowSharingModal()
	{
		Debug.Log("Everyplay: sharing video " + ++videos);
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
