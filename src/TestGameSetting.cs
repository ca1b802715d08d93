/*
 * Copies Inspector test settings into GameSettingMgr.singleton in Awake: when isTest is on it may
 * first wipe PlayerPrefs, then sets game type, mode, player count and controller list, builds one
 * GameRecordData per player with a random seed, and sets Photon's compression flag. Awake also
 * makes sure a MyDebugLogger is attached and turns Unity logging on or off from isEnableLog. The
 * other members are standalone helpers: field lookup and assignment by reflection index, a web
 * lookup of the public IP, and two writers that create text files at asset paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Solvenex;
using UnityEngine;

namespace Solvenex
{
    public class TestGameSetting : MonoBehaviour
    {
        public bool isTest = true;
        public bool isEnableLog = true;
        // GameSetting
        public GameType gameType;
        public GameMode gameMode;
        public bool isTestRandomPVPMode;
        public bool isTestAllPVPMode;
        public int player_num;
        public List<ControllerType> type_list;
        public bool isClearData;
        public bool isNetworkGame;
        public bool isFocusToSetData;
        /// <summary>
        /// Record index for each player, read for indices 0 to player_num - 1.
        /// </summary>
        public List<int> player_record_index;

        public bool isUseCompress;
        public TextAsset text;

        /// <summary>
        /// Folder and file name joined by FileWirte.
        /// </summary>
        public string file_path = "Assets/Sources/test";
        public string file_name = "TestFile.cs";


        private event System.Action testA;
        private void A()
        {
            Debug.LogWarning("aaa");
        }
        public void B()
        {
            Debug.LogWarning("bbb");
        }

        /// <summary>
        /// Logs each time the component is enabled, which happens before Awake's settings are
        /// applied.
        /// </summary>
        private void OnEnable()
        {
            Debug.LogWarning("OnEnable TestGameSetting");
        }


        void Awake()
        {
            // A test start clears the saved prefs if isClearData is set, then applies its settings.
            if (isTest)
            {
                if (isClearData)
                {
                    PlayerPrefs.DeleteAll();
                }
                Test();
            }
            // The logger is added only when this object does not already carry one.
            MyDebugLogger logger = GetComponent<MyDebugLogger>();
            if (logger == null)
            {
                gameObject.AddComponent<MyDebugLogger>();
            }

            // Debug.logger is Unity's default logger, so this switches Debug output on or off for
            // the whole project.
            Debug.logger.logEnabled = isEnableLog;

        }

        /// <summary>
        /// Returns the position of the named public field in the GetFields array, or 0 when nothing
        /// matches, the same value the first field gets; the order is whatever reflection returns.
        /// </summary>
        public virtual int GetAttributeIndex(string attr_name)
        {
            int index = 0;

            var arr = this.GetType().GetFields();
            for(int i = 0; i < arr.Length; i++)
            {
                if (arr[i].Name.Equals(attr_name))
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

        /// <summary>
        /// Only the last decimal digit of index is used, so 23 selects field 3; a digit past the
        /// field count is ignored, and SetValue throws if o does not fit the field's type.
        /// </summary>
        public virtual void SetAttrbuteByIndex(int index, object o)
        {
            int last_index = index % 10;
            var arr = this.GetType().GetFields();
            if(last_index < arr.Length)
                arr[last_index].SetValue(this, o);
        }

        /// <summary>
        /// player_record_index must hold at least player_num entries and player_seed_list must
        /// already be sized for player_num players, since both are indexed per player without a
        /// bounds check.
        /// </summary>
        public void Test()
        {
            GameSettingMgr.singleton.gameType = gameType;
            GameSettingMgr.singleton.gameMode = gameMode;
            GameSettingMgr.singleton.player_num = player_num;
            GameSettingMgr.singleton.type_list = type_list;
            GameSettingMgr.singleton.isTest = isTest;
            GameSettingMgr.singleton.isTestRandomPvPMode = isTestRandomPVPMode;
            GameSettingMgr.singleton.isTestAllPvPMode = isTestAllPVPMode;
            // A fresh list on each call, so records from an earlier call are discarded.
            GameSettingMgr.singleton.testGameRecordData_list = new List<GameRecordData>();

            for (int i = 0; i < player_num; i++)
            {
                GameRecordData record_data = new GameRecordData();
                record_data.record_index = player_record_index[i];
                // Players get the ids "1", "2" and so on in order.
                record_data.user_unique_id = (i + 1).ToString();
                // The integer Random.Range excludes its upper bound, so a seed is never
                // Int32.MaxValue.
                GameSettingMgr.singleton.player_seed_list[i] = UnityEngine.Random.Range(Int32.MinValue, Int32.MaxValue);
                GameSettingMgr.singleton.testGameRecordData_list.Add(record_data);
            }

            PhotonNetwork.networkingPeer.IsUseCompress = isUseCompress;
        }

        /// <summary>
        /// Downloads a page from a public IP lookup service and cuts out the text from an offset
        /// past a marker phrase up to the next ']'; any exception during the request or parsing
        /// leaves the result empty.
        /// </summary>
        static string GetIP()
        {
            string _IP = String.Empty;
            //从网站上取IP信息.  
            try
            {
                WebRequest Wbreq = WebRequest.Create("http://www.ip138.com/ips138.asp");
                Stream s = Wbreq.GetResponse().GetResponseStream();
                StreamReader sr = new StreamReader(s, Encoding.Default);
                string All = sr.ReadToEnd();
                int start = All.IndexOf("您的IP地址是：[") + 9;
                int end = All.IndexOf("]", start);
                _IP = All.Substring(start, end - start);
                sr.Close();
                s.Close();
            }
            catch { }
            return _IP;
        }

        /// <summary>
        /// Creates or overwrites file_path//file_name with an empty MonoBehaviour class named
        /// TestFile; CreateText truncates any existing file.
        /// </summary>
        public void FileWirte()
        {
            StreamWriter filestream = null;

            string source =
@"using UnityEngine;
using System;
namespace Solvenex
{
public class TestFile : MonoBehaviour
{ 
}
}";
            string target_full_path = file_path + "//" + file_name;
            System.IO.FileInfo t = new System.IO.FileInfo(target_full_path);
            filestream = t.CreateText();
            filestream.WriteLine(source);
            filestream.Close();
            filestream.Dispose();
        }

        /// <summary>
        /// Removes every space character from the assigned TextAsset, while tabs and newlines stay,
        /// logs the text before and after, and overwrites a fixed file under Assets/Resources/UI;
        /// text must be assigned or the first line throws.
        /// </summary>
        void DeleteAllSpace()
        {
            string text_str = text.text;
            Debug.LogWarning(text_str);
            text_str = text_str.Replace(" ", string.Empty);
            Debug.LogWarning(text_str);

            StreamWriter filestream = null;
            string target_full_path = "Assets/Resources/UI/test.txt";
            System.IO.FileInfo t = new System.IO.FileInfo(target_full_path);
            filestream = t.CreateText();
            filestream.WriteLine(text_str);
            filestream.Close();
            filestream.Dispose();
        }
    }
}
