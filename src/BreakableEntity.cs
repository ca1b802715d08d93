/*
 * Makes a scene object breakable: it takes hits, shows damage numbers, plays sounds by material,
 * shakes its "noumenon" child, and when m_blood runs out spawns pooled fragments, then hides or
 * removes itself. Start caches the DDSystem from the "system" object and the "noumenon" and
 * "shadow" children, which later steps use directly, so hits must not arrive before Start has run.
 * BeAttacked and BeAttackedByEntity lower m_blood and call Break. On a networked master client,
 * Break sends a Photon RPC so OnEventBreak runs on every client, and m_isBreak lets it act only
 * once. The shake coroutines store a body position and set a flag, and LateUpdate applies that
 * position after the frame's updates.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using OPS.Obfuscator.Attribute;
using System.Collections;
using Solvenex;

namespace Solvenex {
public class BreakableEntity : Photon.MonoBehaviour {
	public bool m_isCreature;
	/// <summary>
	/// Hit points. At zero or below a hit triggers Break. For example, 50 minus three wall hits of
	/// 20 gives 30, then 10, then -10, which breaks.
	/// </summary>
	public int m_blood = 50;
	public bool m_isCanBreaken = true;
	public bool m_isCanShake = true;
	public bool isNeedSorting = true;
	/// <summary>
	/// Picks which coroutine ToShaking starts on a hit that does not break the object.
	/// </summary>
	public ShakingType shakingType;
	public BreakableMaterial breakableMaterial;

	public enum ShakingType
	{
		Bounce,//自由落體沒有反作用力
		Waggle,
		Shake
	}
	
	public enum BreakableMaterial
	{
		Woods,
		Bones
	};
	
	#region FirstInit
	/// <summary>
	/// Update counts this down by deltaTime and only checks the creature's HP once it reaches zero,
	/// about two seconds after spawn.
	/// </summary>
	float timer = 2f;
	public bool isSortingComplex;
	/// <summary>
	/// Start falls back to this gameObject when nothing is assigned. The added SortingObj only
	/// receives it when it points somewhere else.
	/// </summary>
	public GameObject sortingObject;
	protected DDSystem ddSystem;

	/// <summary>
	/// Only each entry's name is used, as the key for fetching a pooled fragment on break. The hit
	/// fragments in the next list work the same way.
	/// </summary>
	public List<GameObject> m_breakFragmentList;
	public List<GameObject> m_beAttackedFragmentList;
	/// <summary>
	/// DelayBornFragment checks destroy first, then hide, so hide matters only when destroy is off.
	/// </summary>
	public bool isDestroyWhenBreak = true;
	public bool isHideWhenBreak = true;

	protected Transform m_NoumenonTransform;
	public Transform NoumenonTransform {
		get {
			return m_NoumenonTransform;
		}
	}
	protected BoxCollider2D m_bodyCollider;
	/// <summary>
	/// Set in Start when the object has more than five children.
	/// </summary>
	private bool isMustSorting;

	protected Transform m_shadowTransform;
	protected BoxCollider2D m_shadowCollider;
	public Transform ShadowTransform {
		get {
			return m_shadowTransform;
		}
	}

	/// <summary>
	/// y is the height of the body collider's top above the pivot. x and z are the width and height
	/// of the shadow collider.
	/// </summary>
	protected Vector3 m_bodySize;
	public Vector3 BodySize { 
		get {
			return m_bodySize;
		}
	}
	private bool isNeedUpdateBodySize;

	private Vector3 m_noumenon_originLocalPos;
	public Vector3 M_noumenon_originLocalPos {
		get {
			return m_noumenon_originLocalPos;
		}
	}

	/// <summary>
	/// True when a PhotonView is attached. Break, ResetStartHeight, Update and DestroyProcess take
	/// their networked path only when this is set.
	/// </summary>
	[NonSerialized]
	public bool isHasPun;

	private Creature creature;
	
	public string break_effect_name;

	/// <summary>
	/// Fixed damage that BeAttackedByEntity applies, with no critical roll.
	/// </summary>
	private int AttackByWallDamage = 20;
	/// <summary>
	/// Number of direction flips after which Waggle stops.
	/// </summary>
	private const int MaxRotationTime = 3;
	/// <summary>
	/// Resting local y of the noumenon. Waggle and Bounce add their jump height on top of it.
	/// </summary>
	private float start_height;
	#endregion

	void Awake()
	{
		if(this.photonView!=null){
			this.isHasPun = true;
		}else{
			this.isHasPun = false;
		}
	}

	void Start () {
		// Strips "(Clone)" so the name checks for "chestPlant" and "bombs" in DelayBornFragment
		// match instantiated copies.
		transform.name = transform.name.Replace("(Clone)",string.Empty);
		// 搜尋最上層場景控制物件 system
		GameObject system_obj = GameObject.Find ("system");
		// 當我有找到 system
		if (null != system_obj) {
			// 將我掛在 system 上面的 DDSystem 存下
			ddSystem = system_obj.GetComponent<DDSystem>();
		}

		if(null == sortingObject){
			sortingObject = this.gameObject;
		}
		m_NoumenonTransform = transform.Find ("noumenon");
		if(null != m_NoumenonTransform){
			m_noumenon_originLocalPos = m_NoumenonTransform.localPosition;
			m_bodyCollider = m_NoumenonTransform.GetComponent<BoxCollider2D>();
			if(null != m_bodyCollider){
				// For example, a collider top at y 3.2 over a pivot at 2.0 gives a body height of
				// 1.2.
				m_bodySize.y = m_bodyCollider.bounds.max.y - this.transform.position.y;
			}
		}

		m_shadowTransform = transform.Find ("shadow");
		if(null != m_shadowTransform){
			m_shadowCollider = m_shadowTransform.GetComponent<BoxCollider2D>();
			if(null != m_shadowCollider){
				m_bodySize.x = m_shadowCollider.bounds.size.x;
				m_bodySize.z = m_shadowCollider.bounds.size.y;
			}
		}

		if(transform.childCount > 5){
			this.isMustSorting = true;
		}
		
		// 這邊要做鏡向反射，但是又要繼續保持平行，因此特別處理
		if(isHasPun){
			Vector3 tempLocalScale = this.transform.localScale;
			// 讓球隨時都是平行的
			Quaternion tempTargetRotaton = Quaternion.Euler (new Vector3 (0f, 0f,0f));
			this.transform.localRotation = tempTargetRotaton;
			// A negative z scale is turned into an x mirror, so (1,1,-1) becomes (-1,1,1) and the
			// object stays flat with zero rotation.
			if(tempLocalScale.z < 0){
				tempLocalScale.z = 1f;
				tempLocalScale.x *= -1;
				this.transform.localScale = tempLocalScale;
			}
		}

		// Adds a SortingObj only when none exists, so a prefab that already has one is not given a
		// second.
		if(isNeedSorting == true && this.gameObject.GetComponent<SortingObj>() == null)
		{
			SortingObj newSort = this.gameObject.AddComponent<SortingObj>();
			if(isSortingComplex){
				newSort.isSortingComplex = true;
			}
			
			if(sortingObject != null && sortingObject != this.gameObject){
				newSort.sortingObject = sortingObject;
			}
		}

		start_height = m_NoumenonTransform.localPosition.y;
		
		if(this.m_isCreature == true)
		{
			creature = GetComponent<Creature>();
		}
		
		// Instantiation data is read as [0] a type string, [1] an int damage and [2] a bool
		// auto-break flag. An "IceElement" spawn is moved under the stage's temporary layer and
		// its damage object is set up from these values.
		if(this.photonView != null && this.photonView.instantiationData != null 
		   && this.photonView.instantiationData[0].ToString()  == "IceElement")
		{
			this.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
			DamageInfo di = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
			di.damage = (int)this.photonView.instantiationData[1];
			di.tag = "eDamage_collider";
			isAutoBreak = (bool)this.photonView.instantiationData[2];
		}
	}

	protected void Update()
	{

		// Networked copies whose view is inactive skip all per-frame work.
		if(isHasPun && !photonView.isActived){
			return;
		}
		
		if(timer > 0) {
			timer -= Time.deltaTime;
		}
		else{
			// After the start delay, a creature whose HP has reached zero breaks with direction 1
			// and hardness 10, then dies. The IsBreak test stops this from repeating on later
			// frames.
			if(m_isCreature == true && m_isCanBreaken && IsBreak== false && creature != null 
		   		&& creature.propertiesInspector.CurrentHp <= 0 ){
				Debug.LogWarning("Break "+transform.name+"  "+creature.IsAlive+" "+creature.propertiesInspector.CurrentHp);
				Break(1,10);
				creature.die();
			}
		}		
	}

	public void BeAttacked(DamageInfo damageInfo, Transform other_entity,Vector3 damge_pos) {
		if(m_isCanBreaken == true)
		{
			DamageValue.DamageValueInfo dmgInfo = new DamageValue.DamageValueInfo();

			if(m_NoumenonTransform != null)
			{
				// Places the damage number at the body collider's centre, relative to the pivot.
				dmgInfo.offset = m_NoumenonTransform.GetComponent<BoxCollider2D>().bounds.center - this.transform.position ;
			}
			else
				dmgInfo.offset = damge_pos;

			// 要依照咬的方向再稍微偏移一些、避免數字直接跟咬到的貼圖重疊
			dmgInfo.offset.x += (dmgInfo.dir > 0) ? random_pos : -random_pos;
			
			// 被什麼方向的攻擊打到， 就會只有那邊的碎片會飛出來(攻擊方法是哪一方，那邊就會是零)
			if(other_entity.localPosition.x > this.transform.localPosition.x) {
				dmgInfo.dir = -1;
			}
			else {
				dmgInfo.dir = 1;
			}
			
			int tempAttackDamage = damageInfo.damage;
			// 隨機數
			int random = UnityEngine.Random.Range (0, 100);
			// The integer range gives 0 to 99, so critical acts as a percent. With critical 25 and
			// damage 40, a quarter of hits deal 60.
			if (random < damageInfo.critical) {
				tempAttackDamage = (int)(tempAttackDamage*1.5f);
				dmgInfo.isCritial = true;
			}
			
			DamageValue currentDamageValue = ddSystem.damageValueMgr.GetDamageValue ();
			// The damage value is passed in negated, so the number shown is a loss.
			currentDamageValue.Init (0 - tempAttackDamage, this.transform, dmgInfo);
			
			m_blood -= tempAttackDamage;
			
			// The m_isBreak test stops repeated hits from re-entering Break after the object has
			// broken.
			if (m_blood <= 0 && !this.m_isBreak) {
				other_entity.SendMessage("needResetDir", SendMessageOptions.DontRequireReceiver);
				Break (dmgInfo.dir, damageInfo.hard_value, damageInfo);
			} else {
				EntityBeAttacked (other_entity,damageInfo.hard_value);
			}
			
			if (breakableMaterial == BreakableMaterial.Woods) {
				// The integer range returns 0 or 1, so each of the two clips plays half the time.
				int rand = UnityEngine.Random.Range (0, 2);
				if (rand == 0) {
					ddSystem.audioMgr.playSoundEffect (AudioCategory.hit_woods_1.ToString (), false, false, true);
				} else if (rand == 1) {
					ddSystem.audioMgr.playSoundEffect (AudioCategory.hit_woods_2.ToString (), false, false, true);
				}
			} else if (breakableMaterial == BreakableMaterial.Bones) {
				int rand = UnityEngine.Random.Range (0, 2);
				if (rand == 0) {
					ddSystem.audioMgr.playSoundEffect (AudioCategory.hit_bones_1.ToString (), false, false, true);
				} else if (rand == 1) {
					ddSystem.audioMgr.playSoundEffect (AudioCategory.hit_bones_2.ToString (), false, false, true);
				}
			}
		}
		else{
			// An object that cannot break still shakes and sheds hit fragments, but loses no
			// blood.
			EntityBeAttacked(other_entity,damageInfo.hard_value);
		}
	}

	/// <summary>
	/// Shakes the body, then throws hit fragments from the side facing the attacker. If the
	/// attacker stands within the body's width, they come from near the centre, shifted toward the
	/// attacker's facing direction.
	/// </summary>
	private void EntityBeAttacked(Transform other_transform,int hardValue)
	{
		ToShaking();

		Vector2 extent = (Vector2)m_NoumenonTransform.GetComponent<BoxCollider2D>().bounds.extents;
		Vector3 attack_pos = other_transform.position;
		Entity entity_other = other_transform.GetComponent<Entity>();

		// Defaults to 1 when the attacker has no Entity component.
		int attack_dir = 1;

		if(null != entity_other){
			attack_dir = entity_other.getDir();
		}
		Vector3 shadow_pos = this.transform.position;
		Vector3 offset = Vector3.zero;

		// Example: pivot x is 5 and extent.x is 1. An attacker at x 3.5 is below 4, so fragments
		// start at the left edge, with offset (-1, extent.y).
		if(attack_pos.x < shadow_pos.x - extent.x) {
			// 被從左邊打中，碎片要在背面飛出來。
			offset = new Vector3(-extent.x,extent.y,0);
		}
		else if(attack_pos.x > shadow_pos.x + extent.x) {
			// 被從右邊打中，碎片要在背面飛出來。
			offset = new Vector3(extent.x,extent.y,0);
		}
		else {
			// 被從中間砸中，碎片要在被攻擊方向的背面飛出來。
			float tempextentx = Mathf.Min(0.5f,extent.x);
			// In the middle case the x offset is capped at 0.5 before being multiplied by the
			// attack direction.
			offset = new Vector3(tempextentx*attack_dir,extent.y,0);
		}

		Vector3 fragment_pos = shadow_pos + offset;

		foreach (GameObject temp in m_beAttackedFragmentList) {
			{
				int random = UnityEngine.Random.Range (0, 100);
				// Values 0 to 69 spawn, so each listed fragment has a 70% chance to appear.
				if (random >= 70) {
					continue;
				}
				float y_offset = UnityEngine.Random.Range (-0.2f, 0.2f);
				int realDir = UnityEngine.Random.Range (0, 10);
				// The roll is 0 to 9. Rolls 0–4 keep the attack direction (50%), 9 reverses it
				// (10%), and 5–8 give no sideways push (40%).
				if (realDir < 5) {
					realDir = attack_dir;
				} else if (realDir > 8) {
					realDir = -attack_dir;
				} else {
					realDir = 0;
				}

				float colOffset = UnityEngine.Random.Range (-5f, 2.5f);
				// The integer range yields 3, 4 or 5, scaled by the chosen direction.
				float rowOffset = UnityEngine.Random.Range (3, 6) * realDir;
				Vector3 force = new Vector3 (rowOffset, y_offset, colOffset);
				PhysicalSimulate fragment = ddSystem.fragmentMgr.GetFragment (temp.name);
				fragment.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
				fragment.transform.localPosition = fragment_pos;;
				fragment.Init (offset, force, y_offset < 0);
			}
		}
	}

	/// <summary>
	/// If the creature is already dead, it breaks and dies instead of shedding fragments. Otherwise
	/// it throws hit fragments from half the body's height.
	/// </summary>
	private void CreatureBeAttacked(int dir)
	{
		Creature creature = transform.GetComponent<Creature>();
		
		if(m_isBreak == false && (creature.propertiesInspector.CurrentHp <= 0 || creature.IsAlive == false)){
			if(m_isCanBreaken == true)
			{
				Break(dir,10);
				creature.die();
			}
			return;
		}		
		
		float current_height = m_NoumenonTransform.GetComponent<BoxCollider2D>().bounds.size.y;
		Vector3 frag_pos_offset = new Vector3(0, current_height/2f, 0);
		Vector3 shadow_pos = this.transform.localPosition;
		Vector3 fragment_pos = this.transform.localPosition + frag_pos_offset;
		foreach (GameObject temp in m_beAttackedFragmentList) {
			{
				int random = UnityEngine.Random.Range (0, 100);
				if (random >= 70) {
					continue;
				}
				
				// 隨機產生這片碎片的y軸高度
				float y_offset = UnityEngine.Random.Range (-0.2f, 0.2f);
				
				int realDir = UnityEngine.Random.Range (0, 10);
				if (realDir < 5) {
					realDir = dir;
				} else if (realDir > 8) {
					realDir = -dir;
				} else {
					realDir = 0;
				}
				
				// -1 ~ 1 碎片會往左右下方飛散
				float colOffset = UnityEngine.Random.Range (-5f, 5f);
				// This float range gives any value from 3 to 6, unlike the whole numbers used in
				// EntityBeAttacked.
				float rowOffset = UnityEngine.Random.Range (3f, 6f) * realDir;
				Vector3 force = new Vector3 (rowOffset, y_offset, colOffset);
				PhysicalSimulate fragment = ddSystem.fragmentMgr.GetFragment (temp.name);
				fragment.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
				fragment.transform.localPosition = shadow_pos;
				fragment.Init (fragment_pos, force, y_offset < 0);
			}
		}
	}
	
	/// <summary>
	/// Undoes the hide path of DelayBornFragment: it clears m_isBreak so Break can run again and
	/// shows both sprites. It also puts the shadow back at local zero.
	/// </summary>
	public void ReShow()
	{
		m_isBreak = false;
		
		m_shadowTransform.GetComponent<SpriteRenderer>().enabled = true;
		m_NoumenonTransform.GetComponent<SpriteRenderer>().enabled = true;

		m_shadowTransform.transform.localPosition = Vector3.zero;
	}
	
	private bool m_isBreak;
	public bool IsBreak{
		get{
			return m_isBreak;
		}
	}

	public void Break(int dir, int hardValue)
	{
		// Same as the three-argument Break with no DamageInfo.
		Break(dir,hardValue,null);
	}
	
	public void Break(int dir, int hardValue,DamageInfo damageInfo)
	{
		// The master client of a networked object broadcasts to all clients, itself included.
		// Other callers and offline objects run the break locally.
		if(isHasPun && PhotonNetwork.isMasterClient){
			photonView.RPC("OnEventBreak",PhotonTargets.All,dir,hardValue);	
		}else{
			OnEventBreak(dir,hardValue);
		}
	}
	
	[PunRPC]
	protected void OnEventBreak(int dir, int hardValue)
	{
		if(m_isBreak == true){
			return;
		}

		// An empty effect name skips the visual effect. Sounds and fragments still play.
		if(!break_effect_name.Equals(string.Empty))
		{
			GameObject effect = ddSystem.effectsMgr.getEffectByName (break_effect_name);
			if (null != effect) {
				Vector3 effect_pos = this.transform.position;
				// The effect root is placed just below the pivot, and each of its children is
				// moved to the body's position.
				effect_pos.y -= 0.01f;
				effect.transform.position = effect_pos;
				Vector3 temp_pos = this.m_NoumenonTransform.position;
				for(int i=0;i<effect.transform.childCount;i++){
					effect.transform.GetChild(i).position=temp_pos;
				}
				if(effect.GetComponent<Entity>())
				{
					effect.GetComponent<Entity>().changeDir(dir);
				}
			}
		}		

		if (breakableMaterial == BreakableMaterial.Woods)
		{
			int rand = UnityEngine.Random.Range(0,2);
			if(rand == 0){
				ddSystem.audioMgr.playSoundEffect(AudioCategory.breaking_woods.ToString(),false,false,true);
			}
			else{
				ddSystem.audioMgr.playSoundEffect(AudioCategory.breaking_woods_2.ToString(),false,false,true);
			}
		}
		else if (breakableMaterial == BreakableMaterial.Bones)
		{
			int rand = UnityEngine.Random.Range(0,2);
			if(rand == 0){
				ddSystem.audioMgr.playSoundEffect(AudioCategory.breaking_bones.ToString(),false,false,true);
			}
			else{
				ddSystem.audioMgr.playSoundEffect(AudioCategory.breaking_bones_2.ToString(),false,false,true);
			}
		}
		
		// The flag is set before the coroutine starts, so another call in the same frame returns
		// at the guard.
		m_isBreak = true;

			StartCoroutine(DelayBornFragment(dir,hardValue));
	}

	/// <summary>
	/// Spawns break fragments over several frames, then sends ItemDrop and, depending on the flags,
	/// destroys the object, hides it, or plays a name-specific animation.
	/// </summary>
	IEnumerator DelayBornFragment(int dir, int hardValue){
		int i = 0;
		foreach (GameObject temp in m_breakFragmentList) 
		{
			int random = UnityEngine.Random.Range (0, 100);
			// Rolls 0 to 29 are skipped, so each listed fragment spawns 70% of the time.
			if (random < 30) {
				continue;
			}	
			
			float temp_x_offset = UnityEngine.Random.Range(-0.3f,0.3f);
			
			// 隨機產生這片碎片的y軸高度
			float y_offset = m_bodyCollider.bounds.center.y - this.transform.position.y;
			// Adds a lift that grows with hardness. For example, hardValue 1 gives exactly 0.1, 2
			// gives 0.1 to 0.2, and 3 or more gives 0.1 to 0.3.
			float temp_y_offset = UnityEngine.Random.Range(0.1f,Mathf.Min(0.1f*hardValue,0.3f));
			y_offset += temp_y_offset;
			
			float temp_z_offset = UnityEngine.Random.Range(-0.3f,0.3f);

			Vector3 shadow_pos = this.transform.position 
				+ new Vector3(temp_x_offset,temp_z_offset,0f);

			Vector3 fragment_pos = new Vector3 (0f, y_offset, 0f);

			// 隨機產生碎片會往哪個方向飛
			float sameDirRate = 0.9f;
			// 90% of fragments follow the break direction and the rest fly the opposite way.
			int realDir = (UnityEngine.Random.Range (0f, 1f) < sameDirRate) ? dir : -dir;
			
			// 不管什麼情況都會往正上方或是反方向噴，只是正反面的時候在水平方向會噴比較多
			// -1 ~ 1 碎片會往左右下方飛散
			float colOffset = UnityEngine.Random.Range (-2f, 2f);
			
			float rowOffset = 0f;
			// Direction 0, as from EvtAutoBreak, scatters fragments either way within ±6.
			if(dir == 0) {
				rowOffset = UnityEngine.Random.Range (-6f, 6f);
			}
			else {
				// 有往左或往右被打到，此時飛散的方向與被打跑的方向相同
				rowOffset = UnityEngine.Random.Range (Mathf.Min(hardValue*1.5f,3f), Mathf.Min((hardValue-1)*1.7f+2f,6f)) * realDir;
			}
			
			Vector3 force = new Vector3 (rowOffset, y_offset, colOffset);
			
			// 依照對應的名稱，取得從objectpool取出相對應的碎片物件
			PhysicalSimulate fragment = ddSystem.fragmentMgr.GetFragment (temp.name);
			if(null != fragment){
				fragment.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
				fragment.transform.position = shadow_pos;
				fragment.Init(fragment_pos, force, y_offset < 0);
			}
			i++;
			// Only fragments that actually spawn are counted. The coroutine yields after the 1st,
			// 3rd, 5th and so on, so about two fragments appear per frame.
			if(i%2==1){
				yield return null;
			}
		}

		// Lets other components on this object, such as CrystalItemDrop, spawn loot. It is fine if
		// none responds.
		this.gameObject.SendMessage("ItemDrop",SendMessageOptions.DontRequireReceiver);
		
		// 啟動延時砍除
		if(isDestroyWhenBreak){
			// When this path runs, the two branches below are skipped.
			StartCoroutine(DelayDestroy());
		}
		// 啟動延時隱藏
		else if(isHideWhenBreak){
			// Hides both sprites, parks the shadow at (100,100), and turns off the body collider
			// so the object takes no more hits.
			m_shadowTransform.GetComponent<SpriteRenderer>().enabled = false;
			m_shadowTransform.transform.localPosition = new Vector3(100,100,0);
			
			m_NoumenonTransform.GetComponent<SpriteRenderer>().enabled = false;
			BoxCollider2D bodyCollider = m_NoumenonTransform.GetComponent<BoxCollider2D>();
			if(null != bodyCollider){
				bodyCollider.enabled = false;
			}
		}
		//植物特別處理，角色脫離後死亡動畫就會自動撥放
		else if(!m_isCreature){
			// A non-creature with neither flag set plays an animation chosen by its name, after
			// the clone suffix was stripped in Start.
			if(this.transform.name.Contains("chestPlant")){
				if(this.GetComponent<Animator>()){
					this.GetComponent<Animator>().Play("die");
				}
			}
			else if(this.transform.name.Contains("bombs")){
				if(this.GetComponent<Animator>()){
					this.GetComponent<Animator>().Play("bomb");
				}	
			}
			else{
				Debug.LogWarning("breakableEntity   break : " + this.transform.name);
			}
		}
	}

	/// <summary>
	/// Stops the animator and deactivates every child except "shadow". It parks that shadow out of
	/// view and disables the body collider, then calls DestorySelf after two seconds.
	/// </summary>
	IEnumerator DelayDestroy()
	{
		Animator anim = this.GetComponent<Animator>();

		if(null != anim){
			anim.enabled = false;
		}

		for(int i=0; i<this.transform.childCount; i++){
			Transform temp_child = this.transform.GetChild(i);

			if(temp_child.name.Equals("shadow")){
				continue;
			}

			temp_child.gameObject.SetActive(false);
		}

		this.m_shadowTransform.transform.localPosition = new Vector3(100,100,0);
		this.m_shadowTransform.gameObject.SetActive(true);
		this.m_shadowTransform.GetComponent<SpriteRenderer>().enabled = false;
		NoumenonTransform.GetComponent<BoxCollider2D>().enabled = false;

		yield return new WaitForSeconds(2f);
		
		DestorySelf();
	}

	[NonSerialized]
	public bool isWatingDestroySelf;
	[DoNotRenameAttribute]
	public void DestorySelf()
	{
		isWatingDestroySelf = true;
		// Moves the object up by 1200. The y < 1000 guard makes later calls do nothing: y 5
		// becomes 1205, and a second call is skipped.
		if(this.transform.position.y < 1000f){
			Vector3 temp_pos = this.transform.position;
			temp_pos.y += 1200;
			this.transform.position = temp_pos;
			// StartCoroutine needs an active object, so an inactive one is only moved and flagged.
			if(this.gameObject.activeInHierarchy == true)
			{
				StartCoroutine(DestroyProcess() );
			}
		}
	}
	
	IEnumerator DestroyProcess()
	{
		yield return new WaitForEndOfFrame();
		if(isHasPun){
			yield return new WaitForSeconds(2f);
			// Only the owner of a view that is still active and registered destroys it across the
			// network. Other clients just leave it parked.
			if(null != this.photonView && this.photonView.isActived == true && PhotonNetwork.networkingPeer.IsInPhotonViewList(photonView.viewID) &&  photonView.isMine){
				PhotonNetwork.Destroy(photonView);
			}
		}else{
			// Offline objects wait a random one to three seconds before being destroyed.
			float temp_time = UnityEngine.Random.Range(1f,3f);
			yield return new WaitForSeconds(temp_time);
			GameObject.Destroy(this.gameObject);
		}
	}

	/// <summary>
	/// Applies the fixed wall damage and breaks with hardness 4 once blood runs out. The camera
	/// shakes on every call, even when the object cannot break.
	/// </summary>
	public void BeAttackedByEntity(int dir, Vector3 damage_pos)
	{
		if(m_isCanBreaken == true)
		{
			DamageValue.DamageValueInfo dmgInfo = new DamageValue.DamageValueInfo();
			dmgInfo.offset = damage_pos;
			dmgInfo.dir = dir;

			DamageValue currentDamageValue = ddSystem.damageValueMgr.GetDamageValue ();
			currentDamageValue.Init (0 - AttackByWallDamage, this.transform, dmgInfo);

			m_blood -= AttackByWallDamage;

			if (m_blood <= 0) {
				Break (dir, 4);
			}
		}
		DDSystem.Instance.camCtrl.Shake();
	}

	public void EvtAutoBreak()
	{
		// isAutoBreak comes from the instantiation data of an "IceElement" spawn. Direction 0 and
		// hardness 0 make the fragments scatter both ways.
		if(isAutoBreak){
			Break(0,0);
		}
	}

	/// <summary>
	/// Peak height for Bounce. Waggle uses its own local height of 0.1 instead.
	/// </summary>
	public float jump_height = 0.12f;
	private float jump_time = 0.18f;
	[NonSerialized]
	public bool isAutoBreak;

	//---------------------------------------搖晃相關---------------------------------------
	// 計時器
	float rotationTime = 0.1f;
	/// <summary>
	/// Sideways push, away from the hit, that BeAttacked gives the damage number.
	/// </summary>
	private const float random_pos = 0.3f;
	private const float y_randomOffset = 0.1f;
	private const float col_speed = 2f;
	private const float row_speed = 6f;
	private const float sameDirRate = 0.9f;
	private Vector3 m_bodyPosition;
	private float rotationAngle = 4f;
	
	/// <summary>
	/// Does nothing when m_isCanShake is off. Otherwise it starts one coroutine per hit, so rapid
	/// hits can run several at once.
	/// </summary>
	protected void ToShaking()
	{
		if(m_isCanShake == true)
		{
			if(shakingType == ShakingType.Waggle){
				StartCoroutine(Waggle());		
			}
			else if(shakingType == ShakingType.Bounce){
				StartCoroutine(Bounce());			
			}else if(shakingType == ShakingType.Shake){
				StartCoroutine(Shaking());			
			}		
		}
	}

	/// <summary>
	/// Tilts the body ±4 degrees, flipping every 0.1 s until three flips have passed. Meanwhile the
	/// body rises 0.1 in 0.05 s, holds at the top for 0.2 s, then starts back down.
	/// </summary>
	IEnumerator Waggle () {
		float rotationTimer = 0;
		int times = 0;
		int dir = 1;
		float jump_height = 0.1f;
		float jump_timer = 0;
		float jump_time = rotationTime;
		float idle_time = rotationTime*2f;
		float idle_timer = 0;
		bool isIdle = false;

		while( true ){
			rotationTimer += Time.deltaTime;

			if(!isIdle){
				jump_timer += Time.deltaTime;
				if (jump_timer >= jump_time) {
					jump_timer = jump_time;
				}				
			}else{
				idle_timer += Time.deltaTime;
				if (idle_timer >= idle_time) {
					isIdle = false;
				}
			}


			if(rotationTimer >= rotationTime){
				rotationTimer = 0;
				times ++;
				dir = -dir;
			}

			// The idle_timer == 0 test allows only one hold per waggle.
			if(jump_timer >= jump_time/2f && !isIdle && idle_timer ==0)
			{
				isIdle = true;
			}

			// Example: halfway through a swing, sin(π/2) is 1, so the angle is ±4 degrees.
			float angle = dir*Mathf.Sin (rotationTimer / rotationTime * Mathf.PI) * rotationAngle;
			float height = Mathf.Sin (jump_timer / jump_time * Mathf.PI) * jump_height;
			Vector3 oldPos = m_NoumenonTransform.localPosition;
			oldPos.y = height+start_height;

			m_bodyPosition = oldPos;
			// LateUpdate applies this position after the frame's updates.
			isUpdateLatePosition = true;

			m_NoumenonTransform.transform.eulerAngles = new Vector3(0, 0, angle);
			if(times >= MaxRotationTime){
				break;
			}
			yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// Lifts the body along one sine arc: up to 0.12 at 0.09 s, and back to start_height at 0.18 s.
	/// </summary>
	IEnumerator Bounce(){
		float jump_timer = 0;
		
		while( true ){
			jump_timer += Time.deltaTime;
			float height = jump_height * Mathf.Sin (jump_timer / jump_time * Mathf.PI);

			Vector3 oldPos = m_NoumenonTransform.localPosition;
			oldPos.y = height+start_height;
			
			m_bodyPosition = oldPos;
			isUpdateLatePosition = true;
			
			if (jump_timer >= jump_time) {
				break;
			}
			yield return new WaitForEndOfFrame();
		}	
	}

	float shakingTime = 0.04f;
	const int MaxShakingTime = 4;
	float shakingOffsetX = 0.08f;

	[DoNotRenameAttribute]
	public void ResetStartHeight(){
		if(isHasPun && PhotonNetwork.isMasterClient){
			photonView.RPC("OnEventResetStartHeight",PhotonTargets.All,m_NoumenonTransform.localPosition.y);			
		}else{
			OnEventResetStartHeight(m_NoumenonTransform.localPosition.y);
		}
	}

	[PunRPC]
	protected void OnEventResetStartHeight(float startHeight){
		start_height = startHeight;
	}

	/// <summary>
	/// Jitters the body sideways by up to 0.08 around its original x for four half-cycles of 0.04
	/// s, then puts x back. Local z is set to 0 while it runs.
	/// </summary>
	IEnumerator Shaking(){		
		float shakingTimer = 0;
		int times = 0;
		int dir = 1;
		
		while( true ){
			shakingTimer += Time.deltaTime;
			
			if(shakingTimer >= shakingTime){
				shakingTimer = 0;
				times ++;
				dir = -dir;
			}
			float offset_x = dir*Mathf.Sin (shakingTimer / shakingTime * Mathf.PI) * shakingOffsetX + M_noumenon_originLocalPos.x;
			m_NoumenonTransform.localPosition = new Vector3(offset_x,m_NoumenonTransform.localPosition.y,0);
			
			if(times >= MaxShakingTime){
				Vector3 temp_localPos = m_NoumenonTransform.localPosition;
				temp_localPos.x = M_noumenon_originLocalPos.x;
				m_NoumenonTransform.localPosition = temp_localPos;
				break;
			}
			yield return new WaitForEndOfFrame();
		}	
		
	}

	bool isUpdateLatePosition;
	/// <summary>
	/// Applies the stored shake position at most once per frame, after all Update calls.
	/// </summary>
	void LateUpdate(){
		if (isUpdateLatePosition) {
			isUpdateLatePosition = false;
			m_NoumenonTransform.localPosition = m_bodyPosition;
		}
	}
}
}
