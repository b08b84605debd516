/*
 * Writes a downscaled copy of a texture to disk. SaveThumb derives the height from the aspect
 * ratio, resamples bilinearly into a new texture and encodes it according to the file extension.
 */
using UnityEngine;

public class TextureUtil 
{
	public TextureUtil()
	{
		
	}

	public void SaveThumb(Texture2D tex, string filePath, int targetWidth)
	{
		int targetHeight = GetTextureHeight (tex, targetWidth);
		Texture2D thumb = ScaleTexture (tex, targetWidth, targetHeight);
		SaveTexture (thumb, filePath);
	}
	
	int GetTextureHeight(Texture2D tex, int targetWidth)
	{
		// Keeps the aspect ratio and truncates the result: 600 high by 800 wide at width 200 gives
		// 150.
		return (int)((float)tex.height / (float)tex.width * targetWidth);
	}

	Texture2D ScaleTexture(Texture2D source, int targetWidth,int targetHeight) {
		Texture2D result = new Texture2D(targetWidth,targetHeight,source.format,true);
		Color[] rpixels = result.GetPixels(0);
		// Both factors reduce to 1 over the target size, which turns column and row indices into
		// normalized coordinates; at width 4, pixel 5 is column 1 and is sampled at u 0.25.
		float incX=(1.0f / source.width)*((float)source.width/targetWidth);
		float incY=(1.0f / source.height)*((float)source.height/targetHeight);
		for(int px=0; px<rpixels.Length; px++) {
			rpixels[px] = source.GetPixelBilinear(incX*((float)px%targetWidth), incY*Mathf.Floor(px/targetWidth));
		}
		result.SetPixels(rpixels,0);
		result.Apply();
		return result;
	}

	void SaveTexture(Texture2D tex, string filePath)
	{
		// Only a lower-case jpg or png extension is encoded; any other extension writes nothing
		// and leaves the texture alive.
		string[] exten = filePath.Split ('.');
		string type = exten [exten.Length - 1];

		int index = filePath.LastIndexOf ("/");
		string dirPath = filePath.Substring (0, index);
		if (!System.IO.Directory.Exists (dirPath)) 
		{
			System.IO.Directory.CreateDirectory (dirPath);
		}

		byte[] fileData = null;
		if(type == "jpg")
		{
			
			fileData = tex.EncodeToJPG();
		}
		else if(type == "png")
		{
			fileData = tex.EncodeToPNG ();
		}
		if (fileData != null)
		{
			try {
				System.IO.File.WriteAllBytes (filePath, fileData);
			} catch (System.Exception e) {
				Logger.Log ("IOException" + e.Message);
			} finally {
				Object.Destroy (tex);
				tex = null;
			}
		}
	}

}
