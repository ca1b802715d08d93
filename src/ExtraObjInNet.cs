/*
 * Base for networked objects spawned on behalf of a creature that carry a damage collider. Start
 * reads the seed, owner view id, owner type and team from the instantiation token. It tags an
 * untagged damage collider by owner type, gives it the team, then calls the virtual InitExtraObj,
 * which finds the owner's PhotonView and takes the owner creature's own type. A positive
 * destroy_timer counts down in Update and calls DestroyObj once; isDestroyed keeps OnDestroy from
 * calling it again.
 */
using UnityEngine;

namespace Solvenex
{
public class ExtraObjInNet : Entity {

	public string  cast_audio_name;
	protected int ownerNetId;
	protected Creature.CreatureType ownerType;
	protected PhotonView owner_net;
	protected Creature.TeamType team_type;
	protected DamageInfo damageInfo;
	protected Animator animator;

	protected override void Start()
	{
		base.Start();

		animator = GetComponent<Animator>();

		transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;

		if(isHasPun)
		{
			ExtraObjInNetToken tk = new ExtraObjInNetToken(photonView .instantiationData);
			Sync_Seed = tk.sync_seed;
			m_seed = tk.sync_seed;
			ownerNetId = tk.sync_view_id;
			ownerType = tk.OwnerType;
			team_type = tk.TeamType;
			Debug.LogWarning(team_type);
		}

		damageInfo = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();

		// Only untagged colliders change, so a tag and team set on the prefab are kept. A Player
		// owner gets mDamage_collider, an Enemy owner gets eDamage_collider, and other types stay
		// Untagged.
		if(damageInfo.gameObject.tag.Equals("Untagged"))
		{
			if(ownerType == Creature.CreatureType.Player)
			{
			damageInfo.gameObject.tag = "mDamage_collider";
			}
			else if(ownerType == Creature.CreatureType.Enemy)
			{
				damageInfo.gameObject.tag = "eDamage_collider";
			}
			damageInfo.attacker_team_type = team_type;
		}

		if(cast_audio_name != string.Empty)
		{
			ddSystem.audioMgr.playSoundEffect(cast_audio_name, false, false, true);
		}

		IsSyncPosUsingLerp = false;
		InitExtraObj();
	}

	private bool isInitOver= false;
	protected int m_seed;
	public bool IsInitOver
	{
		get { return isInitOver; }
	}
	
	protected virtual void InitExtraObj()
	{
		isInitOver = true;

		// The owner lookup runs only for a positive view id; the token's ownerType stays when the
		// view or its Creature is missing.
		if(ownerNetId > 0)
		{
			owner_net = PhotonView.Find(ownerNetId);

			if(owner_net != null)
			{
				Creature cTemp = getOwner().GetComponent<Creature>();
				if(cTemp != null)
				{
					ownerType = cTemp.MyCreateureType;
				}
			}
		}
	}

	/// <summary>
	/// A negative value means no timed destroy; a positive one is seconds left, so 0.5 ends after
	/// about 30 frames at 60 fps.
	/// </summary>
	protected float destroy_timer = -1f;

	protected override void Update()
	{
		base.Update();

		if(destroy_timer > 0f)
		{
			destroy_timer -= Time.deltaTime;
			if(destroy_timer <= 0f && !isDestroyed)
			{
				DestroyObj();
			}
		}
	}

	private bool isDestroyed = false;

	protected virtual void DestroyObj()
	{
		isDestroyed = true;
		DestorySelf();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if(!isDestroyed)
		{
			DestroyObj();
		}
	}

	public void MsgSetupOwner(int netId)
	{
		ownerNetId = netId;
	}

	public void MsgSetupOwnerType(Creature.CreatureType type)
	{
		ownerType = type;
	}

	public void MsgSetupOwnerTeamType(Creature.TeamType type)
	{
		team_type = type;
	}

	public void setSeed(int seed)
	{
		m_seed = seed;
	}

	public void SetupOwnerAndType()
	{
		// Sends ownerNetId and ownerType to every client, so set them with the Msg setters first.
		photonView.RPC("OnEventSetupOwnerAndType",PhotonTargets.All, new object[]{ownerNetId, ownerType});
	}

	public Transform getOwner()
	{
		if(owner_net != null)
		{
			return owner_net.transform;
		}
		return null;
		
	}

	public Hero OwnerHero
	{
		get
		{
			if(owner_net.GetComponent<Hero>())
			{
				return owner_net.GetComponent<Hero>();
			}
			return null;
		}
	}

	private bool isCanInit = false;
	
	public DamageSourceInfo damageSourceInfo { get; set; }
}

public class ExtraObjInNetToken : EntityToken
{
	public ExtraObjInNetToken()
	{
		// Slots 2 and 3 hold the owner type and team, defaulting to Player and Enemy.
		data = new object[4];
		data[0]	= 0;
		data[1]	= -1;
		data[2]	= Creature.CreatureType.Player ;
		data[3]	= Creature.TeamType.Enemy ;
	}

	public ExtraObjInNetToken(object[] data)
	{
		this.data = data;
	}
	
	public Creature.CreatureType OwnerType
	{
		get { return (Creature.CreatureType)data[2]; }
		set { data[2] = value; }
	}

	public Creature.TeamType TeamType
	{
		get { return (Creature.TeamType)data[3]; }
		set { data[3] = value; }
	}
}

}
