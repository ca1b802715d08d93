using OPS.Obfuscator.Attribute;

namespace Solvenex
{
	/// <summary>
	/// The network state of an animal form a character takes (the werewolf): the entity's state
	/// plus the animator state the owner plays.
	/// </summary>
	[DoNotUseClassForFakeCode]
	[DoNotObfuscateClass]
	[DoNotObfuscateMethodBody]
	public class CreatureAnimalStatePun : EntityStatePun
	{
		public int animator_cur_state;

		public CreatureAnimalStatePun()
		{
		}

		public CreatureAnimalStatePun(EntityStatePun entity_state)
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
		}
	}
}
