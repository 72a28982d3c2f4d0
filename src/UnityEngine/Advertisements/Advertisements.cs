/*
 * Enums for advertisement display. The explicit values fix each member's integer value independent
 * of declaration order.
 */
using UnityEngine;
using InControl;

namespace UnityEngine.Advertisements
{
	public enum ImageOrientation
	{
		Landscape = 0,
		Portrait	= 1
	}

	public enum ImageType {
		Frame = 0,
		Base = 1,
		Close 	= 2,
		CloseActiveArea 	= 3
	}

	public enum ImageURLType {
		Local = 0,
		Remote = 1
	}

	/// <summary>
	/// Result of showing an ad, where only Finished means it played to the end.
	/// </summary>
	public enum ShowResult
	{
		Failed = 0,
		Skipped = 1,
		Finished = 2
	}
}
