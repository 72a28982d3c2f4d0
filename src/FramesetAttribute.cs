/*
 * Tags a field with a frameset name, read by EnumUtil.GetFrameset.
 */
using System;

[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
public class FramesetAttribute : Attribute
{
	public string name;
	
	public FramesetAttribute(string name)
	{
		this.name = name;
	}
}
