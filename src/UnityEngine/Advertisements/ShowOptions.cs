/*
 * Options for showing an ad: a pause flag and a ShowResult callback.
 */
using System;

namespace UnityEngine.Advertisements
{
	public class ShowOptions
	{
		public ShowOptions ()
		{
			
		}

		public bool pause
		{
			get;
			set;
		}

		public Action<ShowResult> resultCallback
		{
			get;
			set;
		}
	}


}
