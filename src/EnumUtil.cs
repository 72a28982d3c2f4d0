/*
 * Reads names from attributes by reflection: GetFrameset from the FramesetAttribute on an enum
 * value's field, GetAnimation from the AnimationAttribute on any member.
 */
using System;
using System.Reflection;

public class EnumUtil 
{	
	public static string GetFrameset(Enum value){
			// The field is looked up by the value's name. Without a FramesetAttribute, the method
			// throws ArgumentException.
			FieldInfo fi = value.GetType().GetField(value.ToString());
			FramesetAttribute[] attributes = (FramesetAttribute[])fi.GetCustomAttributes(typeof(FramesetAttribute),false);
	
			if (attributes != null && attributes.Length > 0)
			{
				return attributes[0].name;				
			}
			
			throw new ArgumentException("Passed enum doesn't have a frameset", "value");
	}
	
	public static string GetAnimation(MemberInfo info)
	{
		AnimationAttribute[] attributes = (AnimationAttribute[])info.GetCustomAttributes(typeof(AnimationAttribute),false);
	
		if (attributes != null && attributes.Length > 0)
		{
			return attributes[0].name;				
		}
		
		throw new ArgumentException("Passed argument doesn't have an animation set", "info");
	}
}
