using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// Base of the special NPCs: the first time a hero comes near (NpcSpecialColliderDetector) the
    /// NPC is met (FirstMeetting); talking to it then reads its first-meet dialog line by line, and
    /// when the last line has been read the meeting is over (m_isMeet, EndFirstMeeting, where the
    /// NPCs give their reward). Once met, Talking returns false and the NPC talks as usual.
    /// </summary>
    public class SpecialNpcFunction : NpcFunction
    {
        public List<DictionaryOfGameLanguageAndString> m_firstMeetDialog;

        private int m_firstMeetIndex;

        [System.NonSerialized]
        public bool m_isMeet;

        public string NextFirstMeetSentence()
        {
            return m_firstMeetDialog[m_firstMeetIndex++][GameSettingMgr.singleton.language];
        }

        public bool IsEndFirstMeetDialog()
        {
            return m_firstMeetDialog == null || m_firstMeetIndex >= m_firstMeetDialog.Count;
        }

        public bool IsHasFirstMeetDialog()
        {
            return m_firstMeetDialog != null && m_firstMeetDialog.Count > 0;
        }

        /// <summary>
        /// The first-meet dialog starts again from its first line.
        /// </summary>
        public void ResetFirstMeet()
        {
            m_firstMeetIndex = 0;
        }

        /// <summary>
        /// A hero has come near the NPC before it was met.
        /// </summary>
        public virtual void FirstMeetting()
        {
            if (null != npcAnim)
            {
                npcAnim.talking();
            }
        }

        /// <summary>
        /// The first-meet dialog has been read to its end.
        /// </summary>
        protected virtual void EndFirstMeeting()
        {
        }

        /// <summary>
        /// True while this call was a line of the first meeting (or its end).
        /// </summary>
        public override bool Talking(bool isNeedTurn = false)
        {
            if (m_isMeet || !IsHasFirstMeetDialog() || null == focus_hero)
            {
                return false;
            }
            if (IsEndFirstMeetDialog() && (null == npc.dialogBox || npc.dialogBox.isTalkingEnd))
            {
                m_isMeet = true;
                ResetFirstMeet();
                EndTalking();
                EndFirstMeeting();
                return true;
            }
            if (null == npc.dialogBox || npc.dialogBox.isTalkingEnd)
            {
                npc.Talking(NextFirstMeetSentence(), false, focus_hero.isUseJoystick, isNeedTurn);
            }
            else
            {
                // A press while a line is still showing finishes that line.
                npc.dialogBox.EndTaking();
            }
            HideTips();
            return true;
        }
    }
}
