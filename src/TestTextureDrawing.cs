using UnityEngine;

public class TestTextureDrawing : MonoBehaviour 
{
	public Renderer mapRenderer;

	#region Map Drawing

	public void ClearMap()
	{
		var t = mapRenderer.sharedMaterial.mainTexture;
		// A 1x1 black texture replaces the current one before the old one is destroyed.
		var c = new Texture2D (1, 1);
		
		mapRenderer.sharedMaterial.mainTexture = c;

		c.SetPixel (0, 0, Color.black);
		c.Apply();

		// Unity objects compare as false once destroyed or missing, so this skips a texture that
		// is already gone.
		if (t)
		{
			DestroyImmediate(t);
		}		
	}

	public void DrawMap(int[] map, int width, int height)
	{
	}
	#endregion
}
