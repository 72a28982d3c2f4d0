// Stand-in for the Facebook, Twitter and iPhone-utility plug-in wrappers: available without network; posts and URLs are logged, callbacks run.
using System;
using UnityEngine;

public static class FacebookWrapper
{
	public static bool IsFacebookAvailable() { return true; }

	public static void ShareFacebook(string text, string url) { Debug.Log("Facebook post: " + text + " " + url); }

	public static void ShareWithFacebook(string text, string url, Action onShared)
	{
		ShareFacebook(text, url);
		if (onShared != null) onShared();
	}
}

public static class TwitterWrapper
{
	public static bool IsTwitterAvailable() { return true; }

	public static void ShareTwitter(string text) { Debug.Log("Twitter post: " + text); }

	public static void ShareWithTwitter(string text, Action onShared)
	{
		ShareTwitter(text);
		if (onShared != null) onShared();
	}
}

public static class IPhoneUtility
{
	// Only web URLs open here; app schemes (fb:, tweetbot:...) have no app behind them.
	public static bool CanOpenURL(string url)
	{
		return url.StartsWith("http:") || url.StartsWith("https:");
	}
}
