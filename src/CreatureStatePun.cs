using OPS.Obfuscator.Attribute;

namespace Solvenex
{
	/// <summary>
	/// The network state of a creature: the entity's state plus its hit points, properties,
	/// animation speed, life and animator state. Field order gives the attribute indexes, so it is
	/// the same on every client.
	/// </summary>
	[DoNotUseClassForFakeCode]
	[DoNotObfuscateClass]
	[DoNotObfuscateMethodBody]
	public class CreatureStatePun : EntityStatePun
	{
		public int currentHp;

		public float anim_speed_factor = 1f;

		/// <summary>
		/// Starts true: a monster's life can only be taken away, never given back.
		/// </summary>
		public bool isAlive = true;

		public int animator_cur_state;

		public int animator_last_state;

		public CreatureProperty creatureProperty = new CreatureProperty();

		public CreatureStatePun()
		{
		}

		/// <summary>
		/// Takes over the entity's state; a creature state passed in keeps its creature fields
		/// too (the property block is shared).
		/// </summary>
		public CreatureStatePun(EntityStatePun entity_state)
		{
			if (entity_state == null)
			{
				return;
			}
			rootDir = entity_state.rootDir;
			noumenon_y = entity_state.noumenon_y;
			ent_pos = entity_state.ent_pos;
			time = entity_state.time;
			last_noumenon_y = entity_state.last_noumenon_y;
			ent_speed = entity_state.ent_speed;
			sync_seed = entity_state.sync_seed;
			extraObj_attack_id = entity_state.extraObj_attack_id;
			extraObj_attack_pos = entity_state.extraObj_attack_pos;
			extraObj_isFollow = entity_state.extraObj_isFollow;

			CreatureStatePun creature_state = entity_state as CreatureStatePun;
			if (creature_state != null)
			{
				currentHp = creature_state.currentHp;
				anim_speed_factor = creature_state.anim_speed_factor;
				isAlive = creature_state.isAlive;
				animator_cur_state = creature_state.animator_cur_state;
				animator_last_state = creature_state.animator_last_state;
				creatureProperty = creature_state.creatureProperty;
			}
		}
	}
}
