/*
 * Classifies the screen's aspect ratio once, in Init, into aspectRatio, and returns fixed density
 * and width constants.
 */
using UnityEngine;

public class Device {

	public static int	BASE_PPI = 326;
	public static float SCREEN_INCH_WIDE_IPHONE = 1.96319f;
	public static float SCREEN_INCH_WIDE_IPAD = 5.818181f;
	public static int	PPI_IPHONE = 163;
	public static int	PPI_IPHONE4 = 326;
	public static int 	PPI_IPAD = 132;
	public static int 	PPI_IPAD3 = 264;
	
	public static	ASPECT_RATIO	aspectRatio;
	
	public static void	Init()
	{
		// Height over width assumes portrait: 640x1136 gives 1.775, which matches 16:9 within
		// 0.01. 768x1024 gives 1.333, which matches nothing and falls to 4:3, as does any
		// landscape ratio below 1.
		float ratio = (float)Screen.height/(float)Screen.width;
		
		Debug.LogWarning("Screen DPI:" + Screen.dpi);
		
		if( Mathf.Abs(ratio - 1.5f) < 0.01f )
		{
			aspectRatio = ASPECT_RATIO.RATIO3_2;
		}
		else if( Mathf.Abs(ratio - 1.775f) < 0.01f )
		{
			aspectRatio = ASPECT_RATIO.RATIO16_9;
		}
		else if( Mathf.Abs(ratio - 1.706f) < 0.01f )
		{
			aspectRatio = ASPECT_RATIO.RATIO10_7;
		}
		else if( Mathf.Abs(ratio - 1.6f) < 0.01f )
		{
			aspectRatio = ASPECT_RATIO.RATIO16_10;
		}
		else if( Mathf.Abs(ratio - 1.666f) < 0.01f )
		{
			aspectRatio = ASPECT_RATIO.RATIO5_3;
		}
		else	//by default uses 4:3
		{
			aspectRatio = ASPECT_RATIO.RATIO4_3;
		}
		
		Utils.LogWarning(aspectRatio.ToString());
	}
	
	
	/// <summary>
	/// Returns PPI_IPAD whatever the screen.
	/// </summary>
	public static	int	screenPPI
	{
		get{
			return PPI_IPAD;
		}
	}
	
	public static	float screenInchWide
	{
		get{
			// Widths 320 and 640 select the narrow constant; every other width gets the wide one.
			switch(Screen.width)
			{
			case 320:	//iphone ppi
			case 640:	//iphone4 ppi
				return SCREEN_INCH_WIDE_IPHONE;
			default:
				return SCREEN_INCH_WIDE_IPAD;
			}
		}	
	}
}
