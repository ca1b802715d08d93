/*
 * Gives typed access to an object array: slot 0 holds the sync seed and slot 1 a Photon view id,
 * which the default constructor sets to 0 and -1.
 */
using OPS.Obfuscator.Attribute;
using UnityEngine;

namespace Solvenex
{
	public class EntityToken
	{
		public object[] data { get; set; }

		public int sync_seed
		{
			get
			{
				return (int)data[0];
			}
			set
			{
				data[0] = value;
			}
		}

		public int sync_view_id
		{
			get
			{
				return (int)data[1];
			}
			set
			{
				data[1] = value;
			}
		}

		public EntityToken()
		{
			data = new object[2];
			data[0] = 0;//seed
			data[1] = -1;//photon view_id
		}

		/// <summary>
		/// Adopts the given array as is; the properties need ints in its first two slots.
		/// </summary>
		public EntityToken(object[] data)
		{
			this.data = data;
		}
	}
}
