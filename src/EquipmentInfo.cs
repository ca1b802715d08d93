/*
 * Serializable equipment record carrying type, category and per-language manual text, with a
 * localized lookup and a static copy helper.
 */
using System;

namespace Solvenex
{
	[Serializable]
	public class EquipmentInfo : ItemInfo
	{
		public Equipment.EquipType type;
		public Equipment.EquipCategory category;
		public DictionaryOfGameLanguageAndString manual_intor;
		/// <summary>
		/// Works like Equipment.GetManualIntro: an empty map gives an empty string, and literal
		/// backslash-n pairs become line breaks.
		/// </summary>
		public string GetManualIntro()
		{
			if (manual_intor.Count > 0)
			{
				return manual_intor[GameSettingMgr.singleton.language].Replace("\\n", "\n");
			}
			else
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Builds a new instance with each listed field assigned from the source.
		/// </summary>
		public static EquipmentInfo Clone(EquipmentInfo clone)
		{
			return new EquipmentInfo
			{
				isCanDrop = clone.isCanDrop,
				type = clone.type,
				category = clone.category,
				itemName = clone.itemName,
				dropConditions = clone.dropConditions,
				icon_name = clone.icon_name,
				itemNameForShow = clone.itemNameForShow,
				manual_intor = clone.manual_intor,
				intro = clone.intro,
				typeIndex = clone.typeIndex,
				visible = clone.visible
			};
		}

	}
}
