/*
 * Adds an extension method that returns an enum value's Description attribute text, or the value's
 * name when it has none.
 */
using System;
using System.Reflection;
using System.ComponentModel;

namespace JalviVio.BEL
{
	/// <summary>
	/// Helper for reading the Description attribute of enum values.
	/// </summary>
	public static class EnumUtility
	{
		public static string GetDescription( this Enum value )
		{
			string strDescription = value.ToString();

			FieldInfo fi = value.GetType().GetField( value.ToString() );

			// Inherited attributes are not searched, and only the first match is used.
			DescriptionAttribute[] attributes = (DescriptionAttribute[]) fi.GetCustomAttributes( typeof( DescriptionAttribute ), false );

			if ( attributes.Length > 0 )
			{
				strDescription = attributes[0].Description;
			}

			return strDescription;
		}
	}
}
