/*
 * Holds a hero's values in a three-slot object array, with slot 2 holding the string that
 * unique_id reads and writes.
 */
using UnityEngine;

namespace Solvenex
{
    public class HeroToken : EntityToken
    {
        public HeroToken()
        {
            data = new object[3];
            data[0] = 0;//eid 积分
            data[1] = -1;//roomID
            data[2] = "-1";//unique_id
        }

        /// <summary>
        /// Keeps the given array itself, so reading unique_id needs a string or null at index 2.
        /// </summary>
        public HeroToken(object[] data)
        {
            this.data = data;
        }

        public string unique_id
        {
            set
            {
                data[2] = value;
            }
            get
            {
                return (string)data[2];
            }
        }
    }
}
