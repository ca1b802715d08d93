namespace Solvenex
{
	/// <summary>
	/// The move handler a monster gets once its MonsterAI starts. It carries on the blocks the
	/// monster's first handler had collected.
	/// </summary>
	public class MonsterMoveHandler : Entity.MoveHandler
	{
		public MonsterMoveHandler(Entity.MoveHandler from)
		{
			if (from == null)
			{
				return;
			}
			offset_x = from.offset_x;
			offset_y = from.offset_y;
			lastFrame_pos = from.lastFrame_pos;
			needTurn = from.needTurn;
			needResetDir = from.needResetDir;
			canLeft = from.canLeft;
			canRight = from.canRight;
			canUp = from.canUp;
			canDown = from.canDown;
		}
	}
}
