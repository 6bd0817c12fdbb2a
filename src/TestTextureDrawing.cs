/*
 * Displays an int grid on a renderer. A new texture is built and swapped into the shared material,
 * and the previous texture is destroyed.
 */
using UnityEngine;

public class TestTextureDrawing : MonoBehaviour 
{
	public Renderer mapRenderer;

	#region Map Drawing

	public void ClearMap()
	{
		// The material is shared, so the new texture shows on every renderer that uses it.
		var t = mapRenderer.sharedMaterial.mainTexture;
		var c = new Texture2D (1, 1);
		
		mapRenderer.sharedMaterial.mainTexture = c;

		c.SetPixel (0, 0, Color.black);
		c.Apply();

		if (t)
		{
			DestroyImmediate(t);
		}		
	}

	public void DrawMap(int[] map, int width, int height)
	{
		var t = mapRenderer.sharedMaterial.mainTexture;
		// One pixel per cell: 0 is the black background, 1 the line and 2 its centre points.
		var c = new Texture2D (width, height);
		Color[] colors = { Color.black, Color.white, Color.red };

		for (int y = 0; y < height; y++)
		{
			for (int x = 0; x < width; x++)
			{
				// Every map value must be 0, 1 or 2 to index this palette.
				c.SetPixel (x, y, colors[map[x + y * width]]);
			}
		}
		c.Apply();

		mapRenderer.sharedMaterial.mainTexture = c;

		if (t)
		{
			DestroyImmediate(t);
		}
	}
	#endregion
}
