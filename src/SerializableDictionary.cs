/*
 * Declares concrete, non-generic subclasses of SerializableDictionary for three fixed key and
 * value pairs. Each is marked Serializable so the closed type can be saved and shown like an
 * ordinary class.
 */
using System;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Solvenex
{
	[Serializable]
	public class DictionaryOfGameLanguageAndSprite : SerializableDictionary<GameLanguage, UnityEngine.Sprite>
	{
	}

	[Serializable]
	public class DictionaryOfAchievementTypeAndSprite : SerializableDictionary<AchievementType, UnityEngine.Sprite>
	{
	}

	[Serializable]
	public class DictionaryOfStringAndSprite : SerializableDictionary<string, UnityEngine.Sprite>
	{
	}
}
