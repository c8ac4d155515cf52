/*
 * Sets Unity quality level 0 when IsWeakDevice finds memory, screen height, processor count or
 * graphics memory under its fixed limits, and level 1 otherwise.
 */
using UnityEngine;

public class QualityManager
{
	//----------------------------
	public static void SetQuality()
	{
		if ( QualityManager.IsWeakDevice() )
		{
			QualitySettings.SetQualityLevel( 0 );
		}
		else
		{
			QualitySettings.SetQualityLevel( 1 );
		}
	}

	//----------------------------
	public static bool IsWeakDevice()
	{
		if ( SystemInfo.systemMemorySize < 700 ||
			UnityEngine.Screen.height < 720 ||
			SystemInfo.processorCount <= 1 ||
			SystemInfo.graphicsMemorySize <= 128)
		{
			return true;
		}

		return false;
	}

	//----------------------------
	public static void CheckSpecs()
	{
	}
}
