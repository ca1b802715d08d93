/*
 * Shows a speaking indicator for one player in voice chat. ShowMic sets it up for the local
 * microphone: it listens for recording and mic on/off events, and close_image mirrors the mic
 * setting. ShowSound sets it up for a remote player: it listens for received voice, with
 * close_image hidden. Both modes start a coroutine that turns a numeric player id into the lobby's
 * unique id, which OnReceiveVoice compares against. PlaySound plays the open animation, and
 * OnDestroy removes the handlers that the chosen mode added.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Solvenex
{
    public class VoiceUI : MonoBehaviour 
    {
        public Image        close_image;
        public Image        logo_image;
        private Animator    anim;
        private string      owner_id;
        private bool        isMicCtrl;

        void Start() 
        {
            anim = GetComponent<Animator>();
        }

        private void Hide() 
        {
            gameObject.SetActive(false);
        }
        
        public void ShowMic(string unique_id)
        {
            gameObject.SetActive(true);
            isMicCtrl   = true;
            owner_id    = unique_id;
            Debug.LogWarning("ShowMic " + owner_id);
            VoiceChatMgr.Instance.OnRecordMic   += this.OnRecordMic;
            VoiceChatMgr.Instance.OnMicOpen     += this.OpenOrClose;
            OpenOrClose(GameSettingMgr.singleton.isOpenMic);
            StartCoroutine(DelayGetUniqueId(owner_id));
        }

        public void ShowSound(string unique_id)
        {
            gameObject.SetActive(true);
            isMicCtrl   = false;
            owner_id    = unique_id;
            Debug.LogWarning("ShowSound " + owner_id);
            VoiceChatMgr.Instance.OnReceiveVoice += this.OnReceiveVoice;
            OpenOrClose(true);
            StartCoroutine(DelayGetUniqueId(owner_id));
        }

        /// <summary>
        /// A numeric id such as "3" is polled against the lobby every 0.1 s until owner_id is
        /// longer than 5 characters; a non-numeric id is kept as the unique id. Deactivating the
        /// object stops the polling.
        /// </summary>
        private IEnumerator DelayGetUniqueId(string player_id)
        {
            int p_id    = -1;
            bool ret    = int.TryParse(player_id, out p_id);
            if(!ret)
            {
                yield break;
            }
            while(owner_id.Length <= 5)
            {
                owner_id = PunGameLobbyCtrl.GetPlayerInfo_UniqueId(p_id);
                yield return new WaitForSeconds(0.1f);
            }
        }

#region Callback Functions

        private void OnRecordMic()
        {
            PlaySound();
        }

        private void OnReceiveVoice(string unique_id)
        {
            Debug.LogWarning("OnReceiveVoice " + owner_id + " " + unique_id);
            if(owner_id == unique_id)
            {
                PlaySound();
            }
        }

        private void OpenOrClose(bool isOpen)
        {
            close_image.enabled = !isOpen;
        }
#endregion

        public void PlaySound() 
        {
            logo_image.enabled = true;
            if(anim != null) 
            {
                anim.CrossFade("open",0.05f);
            }
        }

        //[anim_event]
        private void SoundAnimEnd()
        {
            // After the animation the local mic icon stays visible; only a remote player's icon is
            // hidden.
            if(!isMicCtrl)
            {
                logo_image.enabled = false;
            }
        }

        private void OnDestroy() 
        {
            if(isMicCtrl)
            {
                VoiceChatMgr.Instance.OnRecordMic   -= this.OnRecordMic;
                VoiceChatMgr.Instance.OnMicOpen     -= this.OpenOrClose;
            }
            else
            {
                VoiceChatMgr.Instance.OnReceiveVoice -= this.OnReceiveVoice;
            }
        }
    }
}
