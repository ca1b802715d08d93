/*
 * A key item whose local pickup reports success without doing anything further.
 */
namespace Solvenex
{
    public class GateKey : Item{


        protected override void Start()
        {
            base.Start();
        }

        public override bool PickUpOnLocal(int player_id)
        {
            return true;
        }
    }
}
