/*
 * Runs lobby voice chat from a singleton that persists across scenes. Each frame in the lobby, it
 * toggles the mic on the Voice_Chat key. While recording with the mic setting on, it reads a chunk
 * every 0.3 s and sends it through NetworkMgr.gameLobbyCtrl. Incoming messages arrive via
 * NetworkGameLobbyCtrl.OnChatMsgReceived, lose their trailing volume byte, are decompressed and
 * are played on an AudioSource of this object. While any such source plays, the background music
 * eases down over one second and eases back up once they all stop.
 */
using System;
using UnityEngine;

namespace Solvenex
{
	public class VoiceChatMgr : MonoBehaviour
	{
		/// <summary>
		/// Set by the latest Awake, so Instance refers to the most recently awakened manager.
		/// </summary>
		private static VoiceChatMgr m_instance;

		private DDSystem ddSystem;

		private bool isVoiceRecording;

		private float readVoiceTimer;

		private const float bgmChangeVolumeInterval = 1f;

		/// <summary>
		/// Counts down from 1 during a music fade, and is reset to 1 whenever the volume is already
		/// at the fade's target.
		/// </summary>
		private float bgmChangeTimer = 1f;

		public Action OnRecordMic;

		public Action<string> OnReceiveVoice;

		public Action<bool> OnMicOpen;

		public static VoiceChatMgr Instance
		{
			get
			{
				return m_instance;
			}
		}

		private void Awake()
		{
			m_instance = this;
			UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		}

		private void Start()
		{
			// Requires a GameObject named "system" that carries a DDSystem; Update reads its
			// inputCtrl and audioMgr.
			ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
			NetworkGameLobbyCtrl.OnChatMsgReceived += OnChatMsgReceived;
		}

		private void Update()
		{
			// Outside the lobby, nothing runs: no key toggle, no sending and no music fading.
			if (!NetworkMgr.gameLobbyCtrl.IsInLobby)
			{
				return;
			}
			if (ddSystem.inputCtrl != null && ddSystem.inputCtrl.GetKeyDown(InputController.KeyType.Voice_Chat, 0))
			{
				OpenMic();
			}
			if (isVoiceRecording && GameSettingMgr.singleton.isOpenMic)
			{
				readVoiceTimer += Time.deltaTime;
				if (readVoiceTimer >= 0.3f)
				{
					readVoiceTimer = 0f;
					byte[] voice_data;
					// The read result is checked before sending, and OnRecordMic fires only for
					// chunks of at least 800 bytes.
					bool flag = NetworkMgr.gameLobbyCtrl.ReadVoiceRecord(out voice_data);
					if (flag)
					{
						flag = NetworkMgr.gameLobbyCtrl.SendVoiceData(voice_data);
						if (OnRecordMic != null && voice_data.Length >= 800)
						{
							OnRecordMic();
						}
					}
				}
			}
			// With receiving off, the music is left at whatever level it last had.
			if (!GameSettingMgr.singleton.isReceiveVoiceChat)
			{
				return;
			}
			AudioSource[] components = GetComponents<AudioSource>();
			bool flag2 = false;
			AudioSource[] array = components;
			foreach (AudioSource audioSource in array)
			{
				if (audioSource.isPlaying)
				{
					flag2 = true;
					break;
				}
			}
			if (flag2)
			{
				// Example with bg_music_value 1: the normal level is 0.8 and the target is 0.56.
				// The code passes values divided by 0.8 to SetBgMusicVolume, so the fully lowered
				// setting is 0.7.
				float num = GameSettingMgr.singleton.bg_music_value * 0.8f;
				float num2 = num * 0.7f;
				if (ddSystem.audioMgr.GetBgmVolume() > num2)
				{
					bgmChangeTimer -= Time.deltaTime;
					if (bgmChangeTimer > 0f)
					{
						// Eases from num at timer 1 to num2 at timer 0. With num 0.8, a timer of
						// 0.5 gives 0.8 − 0.3·cos(π/4)·0.8 ≈ 0.63.
						float num3 = num - 0.3f * Mathf.Cos(bgmChangeTimer / 1f * ((float)Math.PI / 2f)) * num;
						if (num3 < num2)
						{
							num3 = num2;
						}
						ddSystem.audioMgr.SetBgMusicVolume(num3 / 0.8f);
					}
					else
					{
						ddSystem.audioMgr.SetBgMusicVolume(num2 / 0.8f);
					}
				}
				else
				{
					bgmChangeTimer = 1f;
				}
				return;
			}
			float num4 = GameSettingMgr.singleton.bg_music_value * 0.8f;
			float num5 = num4 * 0.7f;
			if (ddSystem.audioMgr.GetBgmVolume() < num4)
			{
				if (bgmChangeTimer > 0f)
				{
					bgmChangeTimer -= Time.deltaTime;
					// Mirrors the fade-down: the value is num5 at timer 1 and num5 + 0.3·num4 =
					// num4 at timer 0, clamped so it never exceeds num4.
					float num6 = num5 + 0.3f * Mathf.Cos(bgmChangeTimer / 1f * ((float)Math.PI / 2f)) * num4;
					if (num6 > num4)
					{
						num6 = num4;
					}
					ddSystem.audioMgr.SetBgMusicVolume(num6 / 0.8f);
				}
				else
				{
					ddSystem.audioMgr.SetBgMusicVolume(num4 / 0.8f);
				}
			}
			else
			{
				bgmChangeTimer = 1f;
			}
		}

		/// <summary>
		/// Turning the mic on also turns receiving on and starts recording; turning it off only
		/// stops recording. Either way, the setting is saved.
		/// </summary>
		private void OpenMic()
		{
			GameSettingMgr.singleton.isOpenMic = !GameSettingMgr.singleton.isOpenMic;
			if (OnMicOpen != null)
			{
				OnMicOpen(GameSettingMgr.singleton.isOpenMic);
			}
			if (GameSettingMgr.singleton.isOpenMic)
			{
				GameSettingMgr.singleton.isReceiveVoiceChat = true;
				StartVoiceRecord();
			}
			else
			{
				StopVoiceRecord();
			}
			GameSettingMgr.singleton.Save();
		}

		public void StartVoiceRecord()
		{
			// Does nothing while the mic setting is off. isVoiceRecording becomes true only when
			// the lobby controller reports that recording started.
			if (!GameSettingMgr.singleton.isOpenMic)
			{
				return;
			}
			bool flag = NetworkMgr.gameLobbyCtrl.StartVoiceRecord();
			Debug.LogWarning("StartVoiceRecord " + flag);
			if (flag)
			{
				isVoiceRecording = true;
			}
		}

		public void StopVoiceRecord()
		{
			Debug.LogWarning("StopVoiceRecord");
			isVoiceRecording = false;
			NetworkMgr.gameLobbyCtrl.StopVoiceRecord();
		}

		private void OnChatMsgReceived(byte[] voice_data, string sender_id)
		{
			// Messages from this client's own UniqueId are dropped, so the local voice is not
			// played back.
			if (sender_id == NetworkMgr.gameLobbyCtrl.UniqueId)
			{
				return;
			}
			try
			{
				// The last byte is the volume, from 0 to 255; the rest is compressed audio. An
				// empty array makes this index throw, which the catch below logs.
				int num = voice_data[voice_data.Length - 1];
				byte[] array = new byte[voice_data.Length - 1];
				Array.Copy(voice_data, array, voice_data.Length - 1);
				NetworkMgr.gameLobbyCtrl.DecompressVoiceData(array, out float[] outData);
				PlayVioce(outData, num);
				if (OnReceiveVoice != null && voice_data.Length >= 800)
				{
					OnReceiveVoice(sender_id);
				}
			}
			catch (Exception arg)
			{
				Debug.LogError(arg);
			}
		}

		/// <summary>
		/// Takes the last AudioSource found that is not playing. If every source is busy, it adds a
		/// new one with an 11025-sample mono clip at 11025 Hz, one second long. volume is divided
		/// by 100, so 80 becomes 0.8.
		/// </summary>
		public void PlayVioce(float[] data, int volume)
		{
			try
			{
				if (GameSettingMgr.singleton.isReceiveVoiceChat)
				{
					AudioSource[] components = GetComponents<AudioSource>();
					AudioSource audioSource = null;
					AudioSource[] array = components;
					foreach (AudioSource audioSource2 in array)
					{
						if (!audioSource2.isPlaying)
						{
							audioSource = audioSource2;
						}
					}
					if (audioSource == null)
					{
						audioSource = base.gameObject.AddComponent<AudioSource>();
						audioSource.clip = AudioClip.Create("VoiceClip", 11025, 1, 11025, stream: false);
					}
					audioSource.volume = (float)volume / 100f;
					audioSource.clip.SetData(data, 0);
					audioSource.Play();
				}
			}
			catch (Exception ex)
			{
				Debug.LogError("Play voice chat error , " + ex);
			}
		}
	}
}
