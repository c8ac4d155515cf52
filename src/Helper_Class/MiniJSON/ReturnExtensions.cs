using System;
using System.Globalization;

/// <summary>
/// Reads a value of a deserialized JSON object (or of a save) as the type the caller wants; null gives the type's empty value.
/// </summary>
public static class ReturnExtensions
{
	public static string ResultToString(this object i_Value)
	{
		return Convert.ToString(i_Value, CultureInfo.InvariantCulture) ?? string.Empty;
	}

	public static int ResultToInt(this object i_Value)
	{
		return Convert.ToInt32(i_Value, CultureInfo.InvariantCulture);
	}

	public static long ResultToLong(this object i_Value)
	{
		return Convert.ToInt64(i_Value, CultureInfo.InvariantCulture);
	}

	public static double ResultToDouble(this object i_Value)
	{
		return Convert.ToDouble(i_Value, CultureInfo.InvariantCulture);
	}

	public static bool ResultToBool(this object i_Value)
	{
		return Convert.ToBoolean(i_Value, CultureInfo.InvariantCulture);
	}
}
