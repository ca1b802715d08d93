namespace Solvenex
{
	/// <summary>
	/// A bat. Its own flight is not among these files, so it flies as MonsterAI moves it; when it
	/// dies, Monster hands its death to bat_die.
	/// </summary>
	public class AI_Bat : MonsterAI
	{
		public void bat_die()
		{
			if (monster == null)
			{
				monster = GetComponent<Monster>();
			}
			monster.die();
		}
	}
}
