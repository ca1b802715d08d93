/*
 * Holds an entity's networked state and lets a field, or a nested field named by a dotted path, be
 * addressed by a number and written by reflection. GetAttributeIndex encodes each path segment as
 * its position in GetFields plus one. The first segment takes the lowest two decimal digits and
 * each deeper segment the next power of 100. SetAttributeByIndex strips those digits off in the
 * same order.
 */
using LitJson;
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
	[DoNotObfuscateClass]
	[DoNotObfuscateMethodBody]
	[DoNotUseClassForFakeCode]
	public class EntityStatePun
	{
		/// <summary>
		/// 0左1右
		/// </summary>
		public int rootDir = 1;

		public float noumenon_y;

		public Vector3 ent_pos = new Vector3(50, 50, 0);

		public double time;

		public float last_noumenon_y;

		public Vector2 ent_speed;

		public int sync_seed;

		//用于同步主角需要同步的extraObj(Nengliang)
		public int extraObj_attack_id;

		public Vector3 extraObj_attack_pos;

		//用于同步主角需要同步的extraObj(isFollow)
		public bool extraObj_isFollow;

		public int GetAttributeIndex(string attr_name)
		{
			return GetAttributeIndex(attr_name, this.GetType());
		}

		public void SetAttributeByIndex(int index, object value)
		{
			SetAttributeByIndex(index, value, this);
		}

		protected virtual int GetAttributeIndex(string attr_name, System.Type type)
		{
			string[] attrs = attr_name.Split('.');
			if (attrs.Length >= 1)
			{
				int result = 0;
				var infos = type.GetFields();
				for (int i = 0; i < infos.Length; ++i)
				{
					if (infos[i].Name.Equals(attrs[0]))
					{
						result = i;
						break;
					}
				}
				result++;
				if (attrs.Length == 1)
				{
					return result;
				}
				else
				{
					// Example: if the first segment is field position 2 (encoded 3) and the rest
					// names position 0 of that field's type (encoded 1), the result is 3 + 100 * 1
					// = 103.
					return result + 100 * GetAttributeIndex(attr_name.Substring(attr_name.IndexOf('.') + 1), type.GetField(attrs[0]).FieldType);
				}
			}
			return 0;
		}

		protected virtual void SetAttributeByIndex(int index, object value, object obj)
		{
			int i = index % 100;
			var infos = obj.GetType().GetFields();
			i--;
			if (i <= 0)
			{
				i = 0;
			}
			if (i < infos.Length)
			{
				if (index / 100 > 0)
				{
					object child = infos[i].GetValue(obj);
					SetAttributeByIndex(index / 100, value, child);
					// The child is written back because GetValue hands a boxed copy when the field
					// is a struct such as Vector3, so changing the child alone would be lost.
					infos[i].SetValue(obj, child);
				}
				else
				{
					infos[i].SetValue(obj, value);
				}
			}
		}
	}
}
