/*
 * Pairs a texture with its on-screen size, which TextureUtils.fixImage2D fills in.
 */
using UnityEngine;

[System.Serializable]
public class Image2D
{
	public Texture2D texture;
	public float width;
	public float height;
}
