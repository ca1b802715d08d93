/*
 * Returns the absolute time between now and a date string stored in PlayerPrefs under the key, or
 * about zero when nothing is stored.
 */
using System;
using UnityEngine;

public class TimeHelper
{
	public static TimeSpan GetTimeSpanByString(string key)
	{
		string @string = PlayerPrefs.GetString(key);
		DateTime result = DateTime.Now;
		DateTime now = DateTime.Now;
		if (!string.IsNullOrEmpty(@string))
		{
			// If parsing fails, TryParse sets result to DateTime.MinValue, so the span becomes the
			// time since that minimum date.
			DateTime.TryParse(@string, out result);
			if (result < now)
			{
				return now - result;
			}
			return result - now;
		}
		return now - result;
	}
}
