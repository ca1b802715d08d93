/*
 * Carries a call to a named method on a named receiver, with two ints, a bool and a string as
 * arguments. Serialize flattens it into a six-element object array and Deserialize rebuilds it
 * from one.
 */
namespace Solvenex
{
	public class UICallMethodEventMessage {
		public int int_para;
		public int int_para_1;
		public bool bool_para;
		public string string_para;
		public string receiver_name;
		public string method_name;
		
		public UICallMethodEventMessage() {
		}
		
		public UICallMethodEventMessage(string receiver_name, string method_name, int int_para, int int_para_1, bool bool_para, string string_para) {
			this.receiver_name = receiver_name;
			this.method_name = method_name;
			this.int_para = int_para;
			this.int_para_1 = int_para_1;
			this.bool_para = bool_para;
			this.string_para = string_para;
		}
		
		public object Serialize() {
			// The index order is the format that Deserialize reads back, so both methods must
			// change together.
			object[] data = new object[6];
			data[0] = int_para;
			data[1] = int_para_1;
			data[2] = bool_para;
			data[3] = string_para;
			data[4] = receiver_name;
			data[5] = method_name;
			return data;
		}
		
		public void Deserialize(object data) {
			object[] values = (object[])data;
			// Convert accepts any numeric type that is convertible, and a null string field comes
			// back as an empty string.
			int_para = System.Convert.ToInt32(values[0]);
			int_para_1 = System.Convert.ToInt32(values[1]);
			bool_para = System.Convert.ToBoolean(values[2]);
			string_para = System.Convert.ToString(values[3]);
			receiver_name = System.Convert.ToString(values[4]);
			method_name = System.Convert.ToString(values[5]);
		}
	}
}
