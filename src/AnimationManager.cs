/*
 * Keeps a name-keyed cache of OT animations. AddAnimation builds one from settings unless the name
 * is taken, and RemoveAnimation destroys each frameset container and the animation object before
 * dropping the cache entry.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class AnimationManager : MonoBehaviour 
{
	public Dictionary<String, OTAnimation> Animations = new Dictionary<string, OTAnimation>();
	
	void AddAnimation(AnimationSettings settings)
	{
		// A duplicate name only logs: the cached animation stays and nothing new is created.
		if(Animations.ContainsKey(settings.Name)){
			Debug.Log(String.Format("Animation {0} already exists.", settings.Name));
		}
		else
			Animations.Add(settings.Name, AnimationUtil.CreateAnimation(settings));
	}
	
	void RemoveAnimation(AnimationSettings settings)
	{
		Debug.Log("Removing animation " + settings.Name + " and all its framesets");
		foreach(FramesetSettings fSet in settings.FramesetSettings){
			//Will fail if the animation isn't added yet.
			DestroyImmediate(OT.ContainerByName(fSet.Name).gameObject);
		}
		
		DestroyImmediate(OT.AnimationByName(settings.Name).gameObject);
		
		//Remove from local cache.
		Animations.Remove(settings.Name);
	}
}
