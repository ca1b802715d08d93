/*
 * Carries a UI input event, made of a key code, a selected index and an id, for a named receiver.
 * It is flattened to a four-element object array and rebuilt from one.
 */
namespace Solvenex
{
	public class UIInputEventMessage {
		public int input_key;
		public int selected_index;
		public string unique_id;
		public string receiver_name;
		
		public UIInputEventMessage() {
		}
		
		public UIInputEventMessage(string receiver_name, int input_key, int selected_index, string unique_id) {
			this.receiver_name = receiver_name;
			this.input_key = input_key;
			this.selected_index = selected_index;
			this.unique_id = unique_id;
		}
		
		public object Serialize() {
			// Deserialize reads these same indexes, so both methods must change together.
			object[] data = new object[4];
			data[0] = input_key;
			data[1] = selected_index;
			data[2] = unique_id;
			data[3] = receiver_name;
			return data;
		}
		
		public void Deserialize(object data) {
			object[] values = (object[])data;
			input_key = System.Convert.ToInt32(values[0]);
			selected_index = System.Convert.ToInt32(values[1]);
			unique_id = System.Convert.ToString(values[2]);
			receiver_name = System.Convert.ToString(values[3]);
		}
	}
}
