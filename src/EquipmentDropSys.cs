/*
 * Spawns equipment from the equipment manager and places it in the world. An item is either
 * scattered from a position through its DropEntity or parented under another networked object.
 * Most entry points return null on any client other than the Photon master client; GetEquip and
 * the name-and-position overload of GetEquipByName have no such check. The DDSystem reference is
 * cached in Start, so these methods depend on Start having run.
 */
using OPS.Obfuscator.Attribute;
using UnityEngine;
namespace Solvenex
{
	public class EquipmentDropSys : MonoBehaviour
	{

		DDSystem ddSystem;

		void Start()
		{
			ddSystem = GameObject.Find("system").GetComponent<DDSystem>();

		}

		/// <summary>
		/// Rolls the monster's drop chance, then takes a random stage-level item; returns null when
		/// either step gives nothing.
		/// </summary>
		public Equipment EnemyKilled(MonsterValue mv)
		{
			if (!PhotonNetwork.isMasterClient)
			{
				return null;
			}

			if (!isDropEquip(mv))
			{
				return null;
			}

			//取得掉落指定装备,并掉落
			Equipment equip = loadFromEquipmentMgr(mv);

			if (null != equip)
			{
				DropItem(equip, mv.position);
			}
			return equip;
		}

		/// <summary>
		/// The monster value is not used; the pick depends only on the stage-level condition.
		/// </summary>
		private Equipment loadFromEquipmentMgr(MonsterValue mv)
		{
			Equipment dropEquip = ddSystem.equipMgr.GetEquipmentByConditionRandom(ConditionLevel.StageLevel);

			return dropEquip;
		}

		private bool isDropEquip(MonsterValue mv)
		{
			// Range(0, 100) gives 0 to 99, so equipDropProp is a percent: 30 drops 30% of the
			// time, 0 never drops, and 100 or more always drops.
			int r = Random.Range(0, 100);
			int dropProp = mv.equipDropProp;
			if (r < dropProp)
			{
				return true;
			}
			else
			{
				return false;
			}
		}


		public Equipment GetAllEquipment(Vector3 pos,ConditionLevel condition)
        {
			if (!PhotonNetwork.isMasterClient)
			{
				return null;
			}

			Equipment dropEquip = ddSystem.equipMgr.GetEquipmentByConditionRandom(condition);
			if (null != dropEquip)
			{
				DropItem(dropEquip, pos);
			}

			return dropEquip;
		}

		public Equipment GetEquipment(Equipment.EquipType equipType, Vector3 pos, ConditionLevel condition)
		{
			if (!PhotonNetwork.isMasterClient)
			{
				return null;
			}

			Equipment dropEquip = ddSystem.equipMgr.GetEquipmentByConditionRandom(equipType, condition);
			if (null != dropEquip)
			{
				DropItem(dropEquip, pos);
			}

			return dropEquip;
		}

		/// <summary>
		/// Places and activates the item, then launches it through DropEntity at a random angle
		/// over a distance of 1 to 3.
		/// </summary>
		[DoNotRenameAttribute]
		private void DropItem(Item item, Vector3 pos)
		{
			item.transform.localPosition = pos;
			item.gameObject.SetActive(true);

			DropEntity drop = item.GetComponent<DropEntity>();
			float angle = Random.Range(60, 300);

			// The integer draw from [60, 300) is remapped. Up to 90 becomes 0 to 30 degrees, 270
			// and above becomes 180 down to 151, and everything else becomes -1 to -179. So 75
			// gives 15, 180 gives -90 (straight down), and steep upward angles from 31 to 150
			// never occur.
			if (angle <= 90)
			{
				angle = 90 - angle;
			}
			else if (angle >= 270)
			{
				angle = 180 - (angle - 270);
			}
			else
			{
				angle = -(angle - 90);
			}

			// Example: angle 15 and distance 2 give x ≈ 1.93 and y ≈ 0.52.
			float dis = Random.Range(1f, 3f);
			//获取x,y方向的分量
			float x = dis * Mathf.Cos(angle * Mathf.Deg2Rad);
			float y = dis * Mathf.Sin(angle * Mathf.Deg2Rad);
			drop.Drop(x, y, pos);
		}
		/// <summary>
		/// Parents the new item under the given transform at a local position without launching it,
		/// and records the parent's Photon view ID in ParentId.
		/// </summary>
		public Equipment GetEquipByName (string name, Transform parent, Vector3 pos)
		{
			if (!PhotonNetwork.isMasterClient)
			{
				return null;
			}

			Equipment equip = ddSystem.equipMgr.getEquipmentCloneAndInit(name);

			equip.transform.parent = parent;
			equip.transform.localPosition = pos;
			equip.gameObject.SetActive(true);

			equip.ParentId = parent.GetComponent<PhotonView>().viewID;
			return equip;
		}

		public Equipment GetAllEquipByRandom(Vector3 pos)
		{
			if (!PhotonNetwork.isMasterClient)
			{
				return null;
			}

			Equipment result = ddSystem.equipMgr.getAllEquipmentCloneByRandom();
			if (null != result)
			{
				DropItem(result, pos);
			}
				
			return result;
		}

		public Equipment GetEquip (string name)
		{

			Equipment equip = ddSystem.equipMgr.getEquipmentCloneAndInit(name);
			equip.gameObject.SetActive(true);

			return equip;
		}

		public Equipment GetEquipByName (string name, Vector3 pos)
		{
			Equipment equip = ddSystem.equipMgr.getEquipmentCloneAndInit(name);
			if(equip!=null)
				DropItem(equip, pos);
			return equip;
		}

	}

}
