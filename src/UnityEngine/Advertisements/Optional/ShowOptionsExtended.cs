/*
 * Adds a settable gamerSid string to the base ad show options.
 */
using UnityEngine;

namespace UnityEngine.Advertisements.Optional
{
	public class ShowOptionsExtended : ShowOptions
	{
		public ShowOptionsExtended()
		{
			
		}

		public string gamerSid
		{
			get;
			set;
		}
	}	
}
