/*
 * Builds, stores and looks up input bindings. Init pairs the serialized key and joystick lists
 * into sprite lookups, LoadDefault fills a fixed 62-slot default table, and LoadBinding restores
 * the saved JSON table or falls back to the defaults. LoadMenuBinding builds a separate menu table
 * and copies two of its slots from the gameplay table. SaveKeyMapping and the reset methods change
 * key_mapping and write it back through SaveBinding. The Get methods turn a slot's first code into
 * a sprite or keyboard info.
 */
using UnityEngine;
using System.Collections.Generic;
using InControl;
namespace Solvenex
{ 
	public class InputMapping : MonoBehaviour {
		/// <summary>
		/// Paired by index with keyBoardInfo_list in Init, so that list must be at least as long; a
		/// duplicate key makes Dictionary.Add throw.
		/// </summary>
		[SerializeField]
		private List<Key> keyBoard_list;
		[SerializeField]
		private List<KeyBoardInfo> keyBoardInfo_list;
		/// <summary>
		/// Paired by index with joystickSprite_list in Init, under the same length and duplicate
		/// rules as the keyboard lists.
		/// </summary>
		[SerializeField]
		private List<InputControlType> joystick_list;
		[SerializeField]
		private List<Sprite> joystickSprite_list;
		/// <summary>
		/// A lookup with a code that was never paired throws KeyNotFoundException.
		/// </summary>
		public Dictionary<Key, KeyBoardInfo> keyBoardSprite_mapping;
		public Dictionary<InputControlType, Sprite> joystickSprite_mapping;
		/// <summary>
		/// Gameplay bindings with one BindingKey per slot. The slot index is an
		/// InputController.KeyType value, plus 31 for the keyboard lookups.
		/// </summary>
		[System.NonSerialized]
		public List<BindingKey> key_mapping;
		/// <summary>
		/// Index-aligned with key_mapping. Entries copied from it share their bindings arrays,
		/// because BindingKey is a struct holding an array reference.
		/// </summary>
		[System.NonSerialized]
		public List<BindingKey> default_key_mapping;
		/// <summary>
		/// Menu bindings aligned the same way. Entries set to default(BindingKey) have a null
		/// bindings array.
		/// </summary>
		[System.NonSerialized]
		public List<BindingKey> menu_key_mapping;
		
		// Use this for initialization
		void Start () {
			// The order matters. LoadBinding copies default_key_mapping, so LoadDefault must run
			// first, and LoadMenuBinding reads key_mapping, so LoadBinding must run before it.
			Init();
			LoadDefault();
			LoadBinding();
			LoadMenuBinding();
		}
		
		/// <summary>
		/// Rebuilds both lookups from scratch, so calling it twice leaves no stale entries.
		/// </summary>
		private void Init () {
			keyBoardSprite_mapping = new Dictionary<Key, KeyBoardInfo>();
			joystickSprite_mapping = new Dictionary<InputControlType, Sprite>();
			
			int keycount = keyBoard_list.Count;
			for(int i = 0; i < keycount; ++i){
				keyBoardSprite_mapping.Add(keyBoard_list[i], keyBoardInfo_list[i]);
			}
			keycount = joystick_list.Count;
			for(int i = 0; i < keycount; ++i){
				joystickSprite_mapping.Add(joystick_list[i], joystickSprite_list[i]);
			}
		}
		
		private void LoadBinding () {
			key_mapping = new List<BindingKey>();
			// An empty string means nothing is saved yet, and the else branch seeds the defaults.
			string bindings_str = GameDataPersistance.GetKeyBindins();
			Debug.LogWarning("LoadBinding");
			if (bindings_str != string.Empty) {
				Dictionary<string, object> jsonObj = MiniJSON.Json.Deserialize(bindings_str) as Dictionary<string, object>;
				// Count is the slot total that SaveBinding wrote next to the mapping list.
				int count = System.Convert.ToInt32(jsonObj["count"]); 
				object mapping = jsonObj["mapping"];
				Debug.LogWarning("bindings_str "+count);
				// A saved table of 60 or fewer slots is thrown away. The 62-slot default table
				// replaces it and is saved at once, so the next load takes the other path.
				if(count <= 60){
					count = default_key_mapping.Count;
					for (int i = 0; i < count; ++i) {
						key_mapping.Add(default_key_mapping[i]);
					}
					SaveBinding();
					return;
				}
				// Each saved slot is a JSON list of numbers, which is converted to int[] for a new
				// BindingKey.
				for (int i = 0; i < count; ++i) {
					List<object> list = ((List<object>)mapping)[i] as List<object>;
					// Slot 13 is given codes 31 and 33, and slot 16 codes 30 and 28, matching the
					// default lists for those slots (26,24,31,33 and 25,30,28).
					if(i == 13){
						if(!list.Contains(31))list.Add(31);
						if(!list.Contains(33))list.Add(33);
					}
					if(i == 16){
						if(!list.Contains(30))list.Add(30);
						if(!list.Contains(28))list.Add(28);
					}
					
					var arrayInt = System.Array.ConvertAll(list.ToArray(), o => System.Convert.ToInt32(o));
					key_mapping.Add(new BindingKey(arrayInt));
				}
			} else {
				// Nothing is saved, so the defaults are copied in and written out. The copies
				// share their arrays with default_key_mapping.
				int count = default_key_mapping.Count;
				for (int i = 0; i < count; ++i) {
					key_mapping.Add(default_key_mapping[i]);
				}
				SaveBinding();
			}
		}
		
		/// <summary>
		/// Slots 0–30 are the ones ResetJoystickToDefault restores, and slots 31–61 the ones
		/// ResetKeyBoardToDefault restores and GetKeyInfo reads. Code 0 marks an unbound slot. For
		/// example, slot 31 holds 58 and 85.
		/// </summary>
		private void LoadDefault() {
			default_key_mapping = new List<BindingKey>();
			default_key_mapping.Add(new BindingKey(1, 11)); //left up
			default_key_mapping.Add(new BindingKey(2, 12)); //left down
			default_key_mapping.Add(new BindingKey(3, 13)); //left left
			default_key_mapping.Add(new BindingKey(4, 14)); //left right
			default_key_mapping.Add(new BindingKey(17));
			default_key_mapping.Add(new BindingKey(18));
			default_key_mapping.Add(new BindingKey(15));
			default_key_mapping.Add(new BindingKey(20));
			default_key_mapping.Add(new BindingKey(19));
			default_key_mapping.Add(new BindingKey(10));
			default_key_mapping.Add(new BindingKey(22));
			default_key_mapping.Add(new BindingKey(21));
			default_key_mapping.Add(new BindingKey(16));
			default_key_mapping.Add(new BindingKey(26, 24, 31, 33));
			default_key_mapping.Add(new BindingKey(5));
			default_key_mapping.Add(new BindingKey(55));
			default_key_mapping.Add(new BindingKey(25, 30, 28));
			default_key_mapping.Add(new BindingKey(6));
			default_key_mapping.Add(new BindingKey(7));
			default_key_mapping.Add(new BindingKey(8));
			default_key_mapping.Add(new BindingKey(9));
			default_key_mapping.Add(new BindingKey(0));
			default_key_mapping.Add(new BindingKey(0));
			default_key_mapping.Add(new BindingKey(0));
			default_key_mapping.Add(new BindingKey(0));
			default_key_mapping.Add(new BindingKey(0));
			default_key_mapping.Add(new BindingKey(0));
			default_key_mapping.Add(new BindingKey(0));
			default_key_mapping.Add(new BindingKey(0));
			default_key_mapping.Add(new BindingKey(0));
			default_key_mapping.Add(new BindingKey(0));
			default_key_mapping.Add(new BindingKey(58, 85));//58（暂停）85（start）
			default_key_mapping.Add(new BindingKey(54, 86));//54（退出到局内）86（返回上一级）
			default_key_mapping.Add(new BindingKey(36, 83));//36（锁定）83
			default_key_mapping.Add(new BindingKey(39, 84));//39（切换武器）84
			default_key_mapping.Add(new BindingKey(46));//46 帮助
			default_key_mapping.Add(new BindingKey(45));//45 视频
			default_key_mapping.Add(new BindingKey(76));//76 截屏
			default_key_mapping.Add(new BindingKey(47));//47 聊天
			default_key_mapping.Add(new BindingKey(44));//44 表情
			default_key_mapping.Add(new BindingKey(53));//53 备用1
			default_key_mapping.Add(new BindingKey(50));//50 备用2
			default_key_mapping.Add(new BindingKey(56));//56 备用3
			default_key_mapping.Add(new BindingKey(40, 72));//40（选中单位或确认摄像机方向）72（确认）
			default_key_mapping.Add(new BindingKey(66));//66 切换UI
			default_key_mapping.Add(new BindingKey(6));//6 开关主城UI
			default_key_mapping.Add(new BindingKey(55));//55 派对UI显隐
			default_key_mapping.Add(new BindingKey(13));//13 剧情跳过
			default_key_mapping.Add(new BindingKey(0));
			default_key_mapping.Add(new BindingKey(0));
			default_key_mapping.Add(new BindingKey(0));
			default_key_mapping.Add(new BindingKey(0));
			default_key_mapping.Add(new BindingKey(27));//skill1
			default_key_mapping.Add(new BindingKey(28));//skill2
			default_key_mapping.Add(new BindingKey(29));//skill3
			default_key_mapping.Add(new BindingKey(30));//skill4
			default_key_mapping.Add(new BindingKey(31));//skill5
			default_key_mapping.Add(new BindingKey(32));//skill6
			default_key_mapping.Add(new BindingKey(33));//skill7
			default_key_mapping.Add(new BindingKey(34));//skill8
			default_key_mapping.Add(new BindingKey(35));//skill9
			default_key_mapping.Add(new BindingKey(62));//skill10
		}
		
		/// <summary>
		/// 菜单界面按键
		/// </summary>
		private void LoadMenuBinding() {
			// Slots are filled by position, so each Add here fixes the index of one KeyType value.
			// Slots 31 onward are the ones GetMenuKeyInfo reads.
			menu_key_mapping = new List<BindingKey>();
			menu_key_mapping.Add(new BindingKey(1, 11)); //left up
			menu_key_mapping.Add(new BindingKey(2, 12)); //left down
			menu_key_mapping.Add(new BindingKey(3, 13)); //left left
			menu_key_mapping.Add(new BindingKey(4, 14)); //left right
			menu_key_mapping.Add(new BindingKey(17));
			menu_key_mapping.Add(new BindingKey(18));
			menu_key_mapping.Add(default(BindingKey));
			menu_key_mapping.Add(default(BindingKey));
			menu_key_mapping.Add(default(BindingKey));
			menu_key_mapping.Add(default(BindingKey));
			menu_key_mapping.Add(new BindingKey(22));
			menu_key_mapping.Add(new BindingKey(21));
			menu_key_mapping.Add(new BindingKey(15));
			menu_key_mapping.Add(default(BindingKey));
			menu_key_mapping.Add(default(BindingKey));
			
			// menu_key_mapping.Count is 15 here, so slot 15 copies key_mapping[15], which
			// SaveKeyMapping later refreshes. The fallback 55 equals the default for slot 15.
			if (key_mapping.Count > 60) {				
				menu_key_mapping.Add(key_mapping[menu_key_mapping.Count]);
			} else {
				menu_key_mapping.Add(new BindingKey(55));
			}
			
			menu_key_mapping.Add(new BindingKey(16, 25, 30, 28)); 			
			menu_key_mapping.Add(default(BindingKey));
			menu_key_mapping.Add(default(BindingKey));
			menu_key_mapping.Add(default(BindingKey));
			menu_key_mapping.Add(default(BindingKey));
			menu_key_mapping.Add(default(BindingKey));
			menu_key_mapping.Add(default(BindingKey));
			menu_key_mapping.Add(default(BindingKey));
			menu_key_mapping.Add(default(BindingKey));
			menu_key_mapping.Add(default(BindingKey));
			menu_key_mapping.Add(default(BindingKey));
			menu_key_mapping.Add(default(BindingKey));
			menu_key_mapping.Add(default(BindingKey));
			menu_key_mapping.Add(default(BindingKey));
			menu_key_mapping.Add(default(BindingKey));
			// This is slot 31, the first one that GetMenuKeyInfo reaches, with KeyType 0.
			menu_key_mapping.Add(new BindingKey(85));//85（start）
			menu_key_mapping.Add(new BindingKey(86));//86（返回上一级）
			menu_key_mapping.Add(new BindingKey(83));//83
			menu_key_mapping.Add(new BindingKey(84));//84
			menu_key_mapping.Add(new BindingKey(76));
			menu_key_mapping.Add(default(BindingKey));
			menu_key_mapping.Add(default(BindingKey));
			menu_key_mapping.Add(default(BindingKey));
			menu_key_mapping.Add(default(BindingKey));
			menu_key_mapping.Add(default(BindingKey));
			menu_key_mapping.Add(new BindingKey(50));//50 备用2
			menu_key_mapping.Add(new BindingKey(56));//56 备用3
			menu_key_mapping.Add(new BindingKey(72));
			menu_key_mapping.Add(new BindingKey(66));
			menu_key_mapping.Add(default(BindingKey));
			
			if (key_mapping.Count > 60) {				
				// Menu.Count is 46 here, so slot 46 copies key_mapping[46], the same slot
				// SaveKeyMapping updates.
				menu_key_mapping.Add(key_mapping[menu_key_mapping.Count]);
			}
			else {
				// The fallback 55 equals the default for slot 46.
				menu_key_mapping.Add(new BindingKey(55));
			}
			
			// After this entry the menu table holds 63 slots, one more than the default table.
			menu_key_mapping.Add(new BindingKey(13));
			menu_key_mapping.Add(default(BindingKey));
			menu_key_mapping.Add(default(BindingKey));
			menu_key_mapping.Add(default(BindingKey));
			menu_key_mapping.Add(default(BindingKey));
			menu_key_mapping.Add(default(BindingKey));
			menu_key_mapping.Add(default(BindingKey));
			menu_key_mapping.Add(default(BindingKey));
			menu_key_mapping.Add(default(BindingKey));
			menu_key_mapping.Add(default(BindingKey));
			menu_key_mapping.Add(default(BindingKey));
			menu_key_mapping.Add(default(BindingKey));
			menu_key_mapping.Add(default(BindingKey));
			menu_key_mapping.Add(default(BindingKey));
			menu_key_mapping.Add(default(BindingKey));
			menu_key_mapping.Add(default(BindingKey));
		}
		
		/// <summary>
		/// Writes {"count": n, "mapping": [[codes], ...]}, which is the shape LoadBinding parses,
		/// then asks GameDataPersistance to store it.
		/// </summary>
		public void SaveBinding () {
			int count = key_mapping.Count;
			Dictionary<string, object> jsonObj = new Dictionary<string, object>();
			List<int[]> listInt = new List<int[]>();
			jsonObj.Add("count", count);
			for (int i = 0; i < count; ++i) {
				listInt.Add(key_mapping[i].bindings);
			}
			jsonObj.Add("mapping", listInt);
			string bindings_str = MiniJSON.Json.Serialize(jsonObj);
			GameDataPersistance.SetKeyBindings(bindings_str);
			GameDataPersistance.SaveData();
		}
		
		/// <summary>
		/// Replaces key_mapping with deep copies, so later edits to the caller's arrays do not
		/// reach it. It then refreshes menu slots 15 and 46, which LoadMenuBinding copied from
		/// key_mapping, so mapping needs at least 47 entries.
		/// </summary>
		public void SaveKeyMapping (List<BindingKey> mapping) {
			key_mapping.Clear();
			for (int i = 0; i < mapping.Count; ++i) {
				BindingKey key = new BindingKey(mapping[i]);
				key_mapping.Add(key);
			}
			menu_key_mapping[15] = key_mapping[15];
			menu_key_mapping[46] = key_mapping[46];//非搓招按键
			SaveBinding();
		}
		
		/// <summary>
		/// Restores slots 31 to the end (the keyboard half) and keeps slots 0–30. The restored
		/// slots share their arrays with the defaults.
		/// </summary>
		public void ResetKeyBoardToDefault() {//reset键盘到初始值
			int index = 31;
			int count = default_key_mapping.Count;
			for (int i = index; i < count; ++i) {
				key_mapping[i] = default_key_mapping[i];
			}
			SaveBinding();
		}
		
		/// <summary>
		/// Restores slots 0–30 and keeps the keyboard half.
		/// </summary>
		public void ResetJoystickToDefault() {
			int count = 31;
			for (int i = 0; i < count; ++i) {
				key_mapping[i] = default_key_mapping[i];
			}
			SaveBinding();
		}
		
		/// <summary>
		/// 得到手柄对应按键的图片
		/// </summary>
		/// <returns>The joystick info.</returns>
		/// <param name="keyType">按键类型</param>
		public Sprite GetJoystickInfo(InputController.KeyType keyType) {
			// Only the first code is shown. Code 0 returns null, and any other code must exist in
			// joystickSprite_mapping or the lookup throws.
			BindingKey key = key_mapping[(int)keyType];
			if (key.bindings[0] == 0) {
				return null;
			}
			return joystickSprite_mapping[(InputControlType)key.bindings[0]];
		}
		
		public Sprite GetJoystickInfo(BindingKey binding_key) {
			if (binding_key.bindings[0] == 0) {
				return null;
			}
			return joystickSprite_mapping[(InputControlType)binding_key.bindings[0]];
		}
		
		/// <summary>
		/// 得到菜单界面按键的图片
		/// </summary>
		/// <returns>The joystick info.</returns>
		/// <param name="keyType">按键类型</param>
		public Sprite GetMenuJoystickInfo(InputController.KeyType keyType) {
			// Menu slots set to default(BindingKey) have null bindings, so keyType must point at a
			// slot that was given codes.
			BindingKey key = menu_key_mapping[(int)keyType];
			if (key.bindings[0] == 0) {
				return null;
			}
			return joystickSprite_mapping[(InputControlType)key.bindings[0]];
		}
		
		/// <summary>
		/// 得到键盘对应按键图片和按键值
		/// </summary>
		/// <returns>The key info.</returns>
		/// <param name="keyType">按键类型</param>
		public KeyBoardInfo GetKeyInfo(InputController.KeyType keyType) {
			// KeyType 2 reads slot 33, whose default first code is 36. A first code of 0 returns
			// an empty KeyBoardInfo instead of throwing.
			int index = 31 + (int)keyType;//31改为WASD
			BindingKey key = key_mapping[index];
			if (key.bindings[0] == 0) {
				return new KeyBoardInfo();
			}
			return keyBoardSprite_mapping[(Key)key.bindings[0]];
		}
		
		public KeyBoardInfo GetMenuKeyInfo(InputController.KeyType keyType) {
			// Same offset as GetKeyInfo, but reads the 63-slot menu table.
			int index = 31 + (int)keyType;//31改为WASD
			BindingKey key = menu_key_mapping[index];
			if (key.bindings[0] == 0) {
				return new KeyBoardInfo();
			}
			return keyBoardSprite_mapping[(Key)key.bindings[0]];
		}
		
		/// <summary>
		/// A direct lookup that throws for a key that was never paired.
		/// </summary>
		public KeyBoardInfo GetKeyInfo(Key key) {
			return keyBoardSprite_mapping[(key)];
		}
		
		/// <summary>
		/// A direct lookup that throws for a control that was never paired.
		/// </summary>
		public Sprite GetJoystickInfo(InputControlType key) {
			return joystickSprite_mapping[(key)];
		}
		public KeyBoardInfo GetKeyInfo(BindingKey binding_key) {
			if (binding_key.bindings[0] == 0) {
				return new KeyBoardInfo();
			}
			return keyBoardSprite_mapping[(Key)binding_key.bindings[0]];
		}
	}
	
	/// <summary>
	/// Holds the codes bound to one slot. Display reads only bindings[0], and 0 means unbound.
	/// </summary>
	public struct BindingKey {
		
		public int[] bindings;
		
		/// <summary>
		/// Stores the params array itself, so new BindingKey(25, 30, 28) holds {25,30,28}.
		/// </summary>
		public BindingKey(params int[] keys) {
			bindings = keys;
		}
		
		/// <summary>
		/// Copies the array, so changing one BindingKey's codes leaves the other unchanged.
		/// </summary>
		public BindingKey(BindingKey other) {
			bindings = new List<int>(other.bindings).ToArray();
		}
		
		/// <summary>
		/// Joins the codes with underscores, so {26,24,31,33} gives "26_24_31_33". An empty array
		/// makes Substring throw.
		/// </summary>
		public string GetBingdings {
			get {
				int count = bindings.Length;
				string str = string.Empty;
				for (int i = 0; i < count; ++i) {
					str += bindings[i] + "_";
				}
				str = str.Substring(0, str.Length - 1);
				return str;
			}
		}
	}
}
