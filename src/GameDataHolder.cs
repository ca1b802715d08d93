/*
 * Keeps game variables in a process-wide store of four string-keyed maps, one each for int, float,
 * string and bool values. getSingleton creates the instance on first use. Setters insert a new key
 * or overwrite an existing one, and getters return the caller's default for missing keys.
 * cleanGameData empties all four maps at once. Each type has its own key space, so the same key
 * can hold an int and a bool independently.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Solvenex

{
    //主要用来保存游戏相关的变量
    public class GameDataHolder
    {
        private static GameDataHolder gameDataHolder = null;

        /// <summary>
        /// Keys go straight to Dictionary, so a null key throws ArgumentNullException in the
        /// setters and getters alike.
        /// </summary>
        private Dictionary<string, int> map_int;
        private Dictionary<string, float> map_float;
        private Dictionary<string, string> map_string;
        private Dictionary<string, bool> map_bool;

        private GameDataHolder()
        {
            map_int = new Dictionary<string, int>();
            map_float = new Dictionary<string, float>();
            map_string = new Dictionary<string, string>();
            map_bool = new Dictionary<string, bool>();
        }

        public static GameDataHolder getSingleton()
        {
            if (gameDataHolder == null)
            {
                gameDataHolder = new GameDataHolder();
            }

            return gameDataHolder;
        }

        /// <summary>
        /// Adds the key when absent and replaces the value when present, so repeated calls with the
        /// same key never throw.
        /// </summary>
        public void setInt(string key, int value)
        {
            if (map_int.ContainsKey(key))
            {
                map_int[key] = value;
            }
            else
            {
                map_int.Add(key, value);
            }
        }

        public void setFloat(string key, float value)
        {
            if (map_float.ContainsKey(key))
            {
                map_float[key] = value;
            }
            else
            {
                map_float.Add(key, value);
            }
        }

        public void setString(string key, string value)
        {
            if (map_string.ContainsKey(key))
            {
                map_string[key] = value;
            }
            else
            {
                map_string.Add(key, value);
            }
        }

        public void setBool(string key, bool value)
        {
            if (map_bool.ContainsKey(key))
            {
                map_bool[key] = value;
            }
            else
            {
                map_bool.Add(key, value);
            }
        }

        /// <summary>
        /// Returns default_value when the key was never set or was removed by cleanGameData; for
        /// example getInt("x", 5) gives 5 on an empty store.
        /// </summary>
        public int getInt(string key, int default_value = 0)
        {
            if (map_int.ContainsKey(key))
            {
                return map_int[key];
            }

            return default_value;
        }


        public float getFloat(string key, float default_value = 0f)
        {
            if (map_float.ContainsKey(key))
            {
                return map_float[key];
            }

            return default_value;
        }

        public string getString(string key, string default_value = null)
        {
            if (map_string.ContainsKey(key))
            {
                return map_string[key];
            }

            return default_value;
        }

        public bool getBool(string key, bool default_value = false)
        {
            if (map_bool.ContainsKey(key))
            {
                return map_bool[key];
            }

            return default_value;
        }

        /// <summary>
        /// Clears the values but keeps the singleton instance, so later getSingleton calls return
        /// the same emptied holder.
        /// </summary>
        public void cleanGameData()
        {
            map_int.Clear();
            map_float.Clear();
            map_string.Clear();
            map_bool.Clear();
        }
    }
}
