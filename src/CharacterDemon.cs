using UnityEngine;

namespace Solvenex
{
	/// <summary>
	/// The demon form a hero takes when the demonic pact revives them. It is the hero's body for
	/// duration seconds: the hero's input drives it (walking moves the hero beneath it, attack
	/// swings it), then the owner hands the hero back (Hero.DemonRecoverHero calls RecoverHero).
	/// </summary>
	public class CharacterDemon : Entity
	{
		public float duration = 15f;

		private Hero hero;
		private Animator animator;
		private float demon_timer;
		private bool isRecovered;

		protected override void Start()
		{
			base.Start();
			animator = GetComponent<Animator>();
			EntityToken token = new EntityToken(photonView.instantiationData);
			PhotonView owner_photon_view = PhotonView.Find(token.sync_view_id);
			if (owner_photon_view != null)
			{
				hero = owner_photon_view.GetComponent<Hero>();
				hero.SetCharacterDemon(gameObject);
			}
			else
			{
				Debug.LogError("can't find owner for " + token.sync_view_id);
			}
		}

		protected override void Update()
		{
			base.Update();
			if (hero == null || isRecovered)
			{
				return;
			}
			Vector3 pos = hero.transform.position;
			pos.z = transform.position.z;
			transform.position = pos;
			changeDir(hero.getDir());
			if (hero.IsOwner)
			{
				demon_timer += Time.deltaTime;
				if (demon_timer >= duration)
				{
					hero.DemonRecoverHero();
				}
			}
		}

		public void HandleInput(InputController.KeyType input)
		{
			if (hero == null || isRecovered)
			{
				return;
			}
			if (animator != null)
			{
				AnimatorStateInfo state_info = animator.GetCurrentAnimatorStateInfo(0);
				if (state_info.fullPathHash != Animator.StringToHash("Base Layer.idle") &&
					state_info.fullPathHash != Animator.StringToHash("Base Layer.move"))
				{
					return;
				}
			}
			switch (input)
			{
				case InputController.KeyType.Up:
					hero.moveHandler.offset_y += hero.MoveSpeed;
					break;
				case InputController.KeyType.Down:
					hero.moveHandler.offset_y -= hero.MoveSpeed;
					break;
				case InputController.KeyType.Left:
					hero.moveHandler.offset_x -= hero.MoveSpeed;
					hero.moveHandler.needTurn = hero.moveHandler.offset_x < 0 && hero.getDir() > 0;
					break;
				case InputController.KeyType.Right:
					hero.moveHandler.offset_x += hero.MoveSpeed;
					hero.moveHandler.needTurn = hero.moveHandler.offset_x > 0 && hero.getDir() < 0;
					break;
				case InputController.KeyType.Attack:
					if (animator != null)
					{
						// The claws strike with the hero's attack, as the werewolf's do.
						DamageInfo claws = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
						claws.damage = hero.propertiesInspector.attack;
						claws.critical = hero.propertiesInspector.critical;
						claws.attacker_team_type = hero.MyTeamType;
						animator.CrossFade("attack0", 0.1f);
					}
					break;
			}
		}

		/// <summary>
		/// The demon leaves the hero: the hero is itself again and the demon goes.
		/// </summary>
		public void RecoverHero()
		{
			if (isRecovered)
			{
				return;
			}
			isRecovered = true;
			if (hero != null)
			{
				hero.DemonOver();
			}
			DestorySelf();
		}
	}
}
