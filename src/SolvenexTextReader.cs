/*
 * Loads a TextAsset by Resources path and returns its text, or logs a warning and returns an empty
 * string.
 */
using System.IO;
using UnityEngine;

public class SolvenexTextReader
{
	public static string readTxt(string filePath)
	{
		TextAsset textAsset = (TextAsset)Resources.Load(filePath);
		if (null == textAsset)
		{
			Debug.LogWarning("TextReader:readTxt()      TextAsset txt is null!");
			return string.Empty;
		}
		return textAsset.text;
	}
}
