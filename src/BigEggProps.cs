/*
 * An egg that hatches a dinosaur pet for its owner. While it lies unpicked, Update tracks its
 * position as the pet spawn point. On pickup it sets level 1 and scatters ten local fragment
 * effects. On the master client it network-spawns a small dinosaur linked to the owner and props
 * through a PropsToken, and subscribes to stage changes. On each stage change, if no dinosaur with
 * this owner as master is in the hero layer, the master spawns one near the stage way. The prefab
 * depends on props.level, and the dinosaur gets an adjusted meat count. MaxLevelPVP swaps in the
 * biggest prefab for level-1 spawns in PVP mode.
 */
using UnityEngine;

namespace Solvenex
{
	public class BigEggProps : PropTreasure, Observer
	{
		//pickup随从
		public GameObject dinosaur_small_prefab;
		public GameObject dinosaur_normal_prefab;
		public GameObject dinosaur_biggest_prefab;
		public GameObject egg_fragment_prefab;
		
		//宠物生成坐标
		private Vector3 born_pet_pos ;
		
		protected override void Start()
		{
			base.Start();
		}
		
		void Update()
		{
			if(!props.isPickup)
			{
				born_pet_pos = transform.position;
			}
		}
		
		//重写拾取后的处理函数
		protected override void PickUp()
		{
			base.PickUp();
			
			props.level = 1; //小恐龍
			
			// If the egg is more than 3 units from the owner at pickup (x and y only), the pet
			// hatches at the owner instead.
			if (Vector2.Distance(born_pet_pos, props.owner.transform.position) > 3f)
			{
				born_pet_pos = props.owner.transform.position;
			}
			//碎裂特效
			for (int i = 0; i < 10; i++)
			{
				float off_x = Random.Range(-0.1f, 0.1f);
				float face_y = Random.Range (0.2f, 0.5f);
				float out_z = Random.Range (-0.05f, 0.05f);
				// Fragments start within ±0.1 of the spawn point; out_z is used as the y offset.
				Vector3 cur = new Vector3 (off_x, out_z ,0);
				Vector3 pos = born_pet_pos + cur;
				Vector3 a = new Vector3(0, face_y, 0);
				Vector3 v = new Vector3(Random.Range(-1f, 1f), face_y, Random.Range(-0.2f, 0.2f));
				GameObject fragment = Instantiate(egg_fragment_prefab) as GameObject;
				fragment.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
				fragment.transform.position = pos;
				// face_y is always between 0.2 and 0.5, so the third argument is false.
				fragment.GetComponent<PhysicalSimulate>().Init(a, v, face_y < 0);
			}
			if (PhotonNetwork.isMasterClient)
			{
				// The token carries the owner's and the item's NetIds in the instantiation data.
				PropsToken token = new PropsToken ();
				token.sync_view_id = this.props.owner.NetId;
				token.PropsId = this.props.NetId;
				
				GameObject dino = PhotonNetwork.Instantiate (this.dinosaur_small_prefab.name, this.born_pet_pos, Quaternion.identity, 0, token.data);
				dino.transform.position = this.born_pet_pos;
				dino.transform.parent = ddSystem.stageCtrl.cur_stage.hero_layer;
				dino.GetComponent<Entity> ().changeDir (props.owner.getDir ());
				dino.GetComponent<Animator> ().Play ("born");
				
				// Only the master client subscribes, so respawning on later stages happens only
				// there.
				StageChangedSub.getSingleton().addObserver(this);
			}
			//コレクター実績：もしかして私の赤ちゃんですか
			if (this.props.owner.IsOwner)
			{
				this.ddSystem.achievementMgr.GainAchievement(AchievementType.Do_you_see_my_little_dino);
			}
		}

		public void onNotify(ObEvent obEvent)
		{
			ObEventType eType = obEvent.type;
			switch (eType)
			{
			case ObEventType.StageChanged:
				if (this.props.isPickup)
				{
					int n = ddSystem.stageCtrl.cur_stage.hero_layer.childCount;
					bool isInstantiatePet = true;
					// The whole hero layer is scanned; any dinosaur whose master is the owner
					// suppresses the spawn.
					for (int i = 0; i < n; i++) {
						Transform character = ddSystem.stageCtrl.cur_stage.hero_layer.GetChild (i);
						AI_CharacterSummon_DinosaurA dinosaur = character.GetComponent<AI_CharacterSummon_DinosaurA> ();
						if (dinosaur != null && dinosaur.master == this.props.owner) {
							isInstantiatePet = false;
						}
					}
					
					if (isInstantiatePet && PhotonNetwork.isMasterClient)
					{
						
						// With no activated stage way, the pet spawns inside the room from the
						// entry door. For example, a door entered by moving LEFT puts it 2 units
						// to the right of that door.
						if (null == ddSystem.stageCtrl.cur_stage.lasted_activated_stageWay)
						{
							StageWay inStageWay = ddSystem.stageCtrl.cur_stage.entry_way;
							Vector3 inStageWayOffsetFromDoor = Vector3.zero;
							switch (inStageWay.inputToMove)
							{
							case DIR.LEFT:
								inStageWayOffsetFromDoor.x += 2.0f;
								break;
							case DIR.RIGHT:
								inStageWayOffsetFromDoor.x -= 2.0f;
								break;
							case DIR.DOWN:
								inStageWayOffsetFromDoor.y += 1.3f;
								break;
							case DIR.UP:
								inStageWayOffsetFromDoor.y -= 1.3f;
								break;
							}
							this.born_pet_pos = inStageWay.transform.position + inStageWayOffsetFromDoor;
						}
						else
						{
							this.born_pet_pos = ddSystem.stageCtrl.cur_stage.lasted_activated_stageWay.transform.position;
						}
						
						PropsToken token = new PropsToken ();
						token.sync_view_id = this.props.owner.NetId;
						token.PropsId = this.props.NetId;
						
						GameObject whichDino = this.dinosaur_small_prefab;
						int curValue = props.curValue;
						// Level 2 subtracts 3 and level 3 subtracts 8 from curValue. For example,
						// 10 at level 2 becomes 7. Any other level uses the small prefab and the
						// full value.
						if (props.level == 2)
						{
							whichDino = this.dinosaur_normal_prefab;
							curValue -= 3;
						}
						else if (props.level == 3)
						{
							curValue -= 8;
							whichDino = this.dinosaur_biggest_prefab;
						}
						GameObject dino = PhotonNetwork.Instantiate (whichDino.name, this.born_pet_pos, Quaternion.identity, 0, token.data);
						dino.transform.parent = ddSystem.stageCtrl.cur_stage.hero_layer;
						dino.transform.position = this.born_pet_pos;
						dino.GetComponent<AI_CharacterSummon_DinosaurA> ().SetEatedMeatNum (curValue);
						dino.GetComponent<Entity> ().changeDir (props.owner.getDir ());
						dino.GetComponent<Animator> ().Play ("born");
					}
				}
				break;
			}
		}
		
		void OnDestroy()
		{
			ClearSelfFromSub();
		}

		public void ClearSelfFromSub()
		{
			StageChangedSub.getSingleton().removeObserver(this);
		}
		
		public void MaxLevelPVP()
		{
			if (!this.ddSystem.pvpMgr.getIsPVPMode)
			{
				return;
			}
			if (null == this.dinosaur_biggest_prefab)
			{
				return;
			}
			// This replaces the prefab used by the pickup spawn and by level-1 stage respawns.
			this.dinosaur_small_prefab = this.dinosaur_biggest_prefab;
		}
	}
}
