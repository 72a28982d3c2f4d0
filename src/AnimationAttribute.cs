/*
 * Attribute for enum types that carries one animation name, read by EnumUtil.GetAnimation.
 */
using System;

[AttributeUsage(AttributeTargets.Enum, AllowMultiple = false)]
public class AnimationAttribute : Attribute
{
	public string name;
	
	public AnimationAttribute(string name)
	{
		this.name = name;
	}
}
