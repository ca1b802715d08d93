using System;
using Solvenex;
using UnityEngine;

namespace Start
{
    /// <summary>
    /// "voice": what the player would hear and see of the voice chat, since nothing is heard here: the
    /// mic and receive settings, the voice chat's sources playing (with their volume), and each
    /// voice icon on the heroes' status cards (its speaker shown or not, crossed out while the mic is off).
    /// </summary>
    static class VoiceCommands
    {
        public static void Print()
        {
            Console.WriteLine("[voice] mic " + (GameSettingMgr.singleton.isOpenMic ? "on" : "off") + ", receiving " + (GameSettingMgr.singleton.isReceiveVoiceChat ? "on" : "off"));
            int playing = 0;
            foreach (AudioSource source in VoiceChatMgr.Instance.GetComponents<AudioSource>())
                if (source.isPlaying)
                {
                    playing++;
                    Console.WriteLine("[voice] playing " + source.clip.name + " at volume " + source.volume.ToString("0.00"));
                }
            if (playing == 0)
                Console.WriteLine("[voice] nothing playing");
            foreach (VoiceUI icon in UnityEngine.Object.FindObjectsOfType<VoiceUI>())
                Console.WriteLine("[voice] " + OnlineCommands.Path(icon.transform) + ": " + (icon.logo_image.enabled ? "speaker shown" : "speaker hidden") + (icon.close_image.enabled ? ", crossed out" : ""));
        }
    }
}
