/*
 * Inspector attribute that records an enum type for a mask field; the constructor throws
 * InvalidOperationException for any type that is not an enum.
 */
using System;
using UnityEngine;

namespace TalveLio
{
    /// <summary>An enum mask.</summary>
	public class EnumMaskAttribute : PropertyAttribute
	{
		public Type EnumType;
		public int Mask;

		public EnumMaskAttribute(Type enumType)
		{
			if (enumType.IsEnum)
			{
				this.EnumType = enumType;
			}
			else
			{
				throw new InvalidOperationException(String.Format("{0} must be an Enum", enumType));
			}
		}
	}
}
