using UnityEngine;
using System.IO;
using System;

public class Base64Encoder : MonoBehaviour
{
	/// <summary>This function returns a Base64 encoded string from the an original
	/// Texture2D image.</summary>
	/// <param name="texture">Original Texture2D object</param>
	/// <return>Base64 encoded string</return>
	public static string EncodeTexture(Texture2D texture)
	{
		if (texture != null)
		{
			string encodedstring;
			encodedstring = System.Convert.ToBase64String(texture.EncodeToPNG());
			// The prefix "base64" is joined directly to the data with no separator.
			encodedstring = string.Format("base64{0}",encodedstring);
			return encodedstring;
		}

		// A null texture yields an empty string, not null.
		return string.Empty;
	}


	public static string EncodeAudioClip(AudioClip audioClip)
	{
		if(audioClip != null)
		{
			// Writes through a fixed temp file, so concurrent calls would overwrite each other's
			// file.
			SavWav.Save(Application.persistentDataPath +"/test.wav", audioClip);
			byte[] bytes = File.ReadAllBytes(Application.persistentDataPath +"/test.wav");
			string encodedString = string.Format("base64{0}",System.Convert.ToBase64String(bytes));
			return encodedString;
		}
		
		return string.Empty;
	}
	
}
