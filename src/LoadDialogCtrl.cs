/*
 * Copies dialog text into another component's fields at Start using reflection. Entry i of
 * dialog_category_list names, through its ToString, a field on the NpcDialogCtrl of the object
 * called UI_Ctrl. Entry i of dialog_attr_list names a public field on creature, and the two lists
 * are read in parallel.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

namespace Solvenex {
    // 用于转换 Custom数据(field)为正常的数据(field)
    // 1.加载所有C类中具备语言的list类
    // 2.赋值给C类中的属性field
    public class LoadDialogCtrl : MonoBehaviour {
        public MonoBehaviour creature;
        public List<DialogCategory> dialog_category_list;
        [HideInInspector]
        public List<string> dialog_attr_list;

        void Start () {
            NpcDialogCtrl _ctrl = GameObject.Find("UI_Ctrl").GetComponent<NpcDialogCtrl>();
            for (int i = 0; i < dialog_category_list.Count; i++) {
                DialogCategory dialog_category_name = dialog_category_list[i];
                string property_name = dialog_attr_list[i];

                // The name must match a public instance field of creature's type; otherwise field
                // is null and the next call fails.
                FieldInfo field = creature.GetType().GetField(property_name);
                object o = field.GetValue(creature);
				if (o is List<DictionaryOfGameLanguageAndString>){
					List<DictionaryOfGameLanguageAndString> tmp_target_list = (List<DictionaryOfGameLanguageAndString>)o;
					List<DictionaryOfGameLanguageAndString> tmp_source_list = (List<DictionaryOfGameLanguageAndString>)_ctrl.GetType().GetField(dialog_category_name.ToString()).GetValue(_ctrl);

					// The target list is cleared and refilled in place, so creature keeps the same
					// list object, which now holds the source's entries.
					tmp_target_list.Clear();
					foreach (DictionaryOfGameLanguageAndString dict in tmp_source_list) {
						tmp_target_list.Add(dict);
					}

                } else if (o is DictionaryOfGameLanguageAndString){
                    DictionaryOfGameLanguageAndString tmp_target_dict = (DictionaryOfGameLanguageAndString)o;
                    List<DictionaryOfGameLanguageAndString> tmp_source_list = (List<DictionaryOfGameLanguageAndString>)_ctrl.GetType().GetField(dialog_category_name.ToString()).GetValue(_ctrl);

                    // For a single-dictionary field only the first source entry is used, so the
                    // source list must not be empty. Its num and every language string are copied,
                    // and fields of any other type are skipped.
                    tmp_target_dict.Clear();
                    tmp_target_dict.num = tmp_source_list[0].num;
                    foreach (GameLanguage lang in  tmp_source_list[0].Keys) {
                        tmp_target_dict.Add(lang,tmp_source_list[0][lang]);
                    }
                 }
            }
        }
       
    }
}
