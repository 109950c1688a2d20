/*
 * Scales sizes from a 1280x720 base to the screen; the ratios stay 1 until verifyResolution runs,
 * and a 1920x1080 screen gives 1.5 for both.
 */
using UnityEngine;

public static class TextureUtils
{
	private static float scaleWidth = 1f;
	private static float scaleHeight = 1f;
	
	public static void verifyResolution()
	{
		scaleWidth = Screen.width / 1280f;
		scaleHeight = Screen.height / 720f;
	}
	
	public static float eH(float h)
	{
		return h * scaleHeight;
	}
	
	public static void fixImage2D(Image2D image)
	{
		image.width = image.texture.width * scaleWidth;
		image.height = image.texture.height * scaleHeight;
	}
}
