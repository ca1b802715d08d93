/*
 * Plays background music and pooled sound effects, finding each clip through two parallel lists
 * where the key at index i names the clip at the same index. Music uses one looping source,
 * created when it is first needed, and every change goes through a half-second fade coroutine
 * before the next clip starts. Effects draw from a pool of child sources in which an inactive
 * GameObject marks a free source. Update deactivates finished sources and trims the pool once it
 * grows past 30. Stored mute flags carry over to sources created later, and focus changes pause
 * and resume the music outside a set of excluded scenes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Solvenex
{
    public class AudioMgr : MonoBehaviour
    {
        /// <summary>
        /// Only the first group matching "Master" is used as the music output; if no group matches,
        /// the indexing in StartBgmTimer throws.
        /// </summary>
        public UnityEngine.Audio.AudioMixer bgm_mixer;
        /// <summary>
        /// Category names. clip_dict_keys[i] pairs with clip_dict_values[i], so the two lists must
        /// stay index-aligned, and IndexOf reaches only the first of any duplicate keys.
        /// </summary>
        [HideInInspector]
        public List<string> clip_dict_keys;
        [HideInInspector]
        public List<AudioClip> clip_dict_values;


        /// <summary>
        /// Limit on active sources playing one category; once it is reached, a new request reuses
        /// an existing source or is dropped.
        /// </summary>
        private int max_same_clip = 2;

        /// <summary>
        /// Effect pool, created in Start, so Update and the effect methods need Start to have run
        /// first.
        /// </summary>
        private List<AudioSource> sources;
        /// <summary>
        /// Null until the first successful playBkgMusic and reused afterwards; every music method
        /// checks for null.
        /// </summary>
        private AudioSource bkgMusic_source;

        /// <summary>
        /// Kept so ContinueBkgMusic can cancel a fade and StopBkgMusic can replace one, which stops
        /// two fades from scaling the volume at once.
        /// </summary>
        private IEnumerator StopBkgMusicTimerIEnumerator;

        /// <summary>
        /// True only while OnApplicationFocus holds the music paused, so regaining focus resumes
        /// just that music.
        /// </summary>
        private bool isLoseFocuseStopMusic;

        private bool isBkgMusicMute;
        private bool isSoundEffectMute;

        // Use this for initialization
        void Start()
        {
            sources = new List<AudioSource>();
        }

        // Update is called once per frame
        void Update()
        {
            // Once the pool passes 30, inactive sources among the last ten entries are destroyed;
            // with 35 entries, indices 34 down to 25 are checked.
            if (sources.Count > 30)
            {
                for (int i = sources.Count - 1; i >= sources.Count - 10; i--)
                {
                    AudioSource s = sources[i];
                    if (s != null && s.gameObject.activeSelf == false)
                    {
                        Destroy(s.gameObject);
                    }
                }

                // Destroy takes effect after the current frame, so this loop prunes entries
                // destroyed on an earlier Update.
                for (int i = sources.Count - 1; i >= 0; i--)
                {
                    AudioSource s = sources[i];
                    if (s == null)
                    {
                        sources.Remove(s);
                    }
                }
            }
            // Deactivating a finished source frees it for reuse; looping sources stay taken until
            // they are stopped.
            for (int i = 0; i < sources.Count; i++)
            {
                AudioSource s = sources[i];
                if (s != null && !s.isPlaying && s.gameObject.activeSelf == true)
                {
                    s.gameObject.SetActive(false);
                }
            }
        }

        public void playBkgMusic(string category_str)
        {
            StopBkgMusic();

            StartCoroutine(StartBgmTimer(category_str));
        }

        /// <summary>
        /// The 0.5 s wait matches the fade length, so the old track ends before the new one starts.
        /// Each call runs its own coroutine, so when two calls fall within the delay, the later
        /// call's clip is the one left playing.
        /// </summary>
        private IEnumerator StartBgmTimer(string category_str)
        {
            yield return new WaitForSeconds(0.5f);
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            int index_se = clip_dict_keys.IndexOf(category_str);
            // A missing key, a key past the end of the clip list or a null clip logs an error and
            // leaves the music unchanged.
            if (index_se == -1 || index_se >= clip_dict_values.Count || clip_dict_values[index_se] == null)
            {
                Debug.LogError("audio category : " + category_str + "  has none audio clip.");
                yield break;
            }

            if (bkgMusic_source == null)
            {
                GameObject soundGo = new GameObject();
                soundGo.transform.parent = transform;

                soundGo.AddComponent<AudioSource>();

                bkgMusic_source = soundGo.GetComponent<AudioSource>();
                // The music keeps playing while AudioListener.pause is set.
                bkgMusic_source.ignoreListenerPause = true;
                bkgMusic_source.loop = true;
                bkgMusic_source.mute = isBkgMusicMute;
                if (bgm_mixer != null)
                {
                    bkgMusic_source.outputAudioMixerGroup = bgm_mixer.FindMatchingGroups("Master")[0];
                }
            }
            // Reading the setting again undoes any fade left on the source; music plays at 80% of
            // the setting, so 0.5 gives 0.4.
            bkgMusic_source.volume = GameSettingMgr.singleton.bg_music_value * 0.8f;
            // Stopping before swapping the clip makes Play start from the beginning even when the
            // same clip is requested again.
            bkgMusic_source.Stop();
            bkgMusic_source.clip = clip_dict_values[clip_dict_keys.IndexOf(category_str)];
            bkgMusic_source.Play();
        }

        public void StopBkgMusic()
        {
            if (bkgMusic_source != null)
            {
                if(StopBkgMusicTimerIEnumerator != null)
                {
                    StopCoroutine(StopBkgMusicTimerIEnumerator);
                }
                StopBkgMusicTimerIEnumerator = StopBkgMusicTimer();
                StartCoroutine(StopBkgMusicTimerIEnumerator);
            }
        }

        private IEnumerator StopBkgMusicTimer()
        {
            if(bkgMusic_source == null)
            {
                yield break;
            }

            // Each frame multiplies the volume by sin(timer·π) as timer falls from 0.5 toward 0,
            // so the cuts compound: the factor is about 1 at first and about 0.31 at timer 0.1.
            float timer = 0.5f;

            while (timer >= 0)
            {
                timer -= Time.deltaTime;

                if (bkgMusic_source == null)
                {
                    yield break;
                }

                float sound = bkgMusic_source.volume * Mathf.Sin(timer * Mathf.PI);
                // Once timer reaches zero or dips slightly below it, the sine is zero or negative,
                // so the fade ends here with Stop. A volume of 0.08 (setting 0.1) stops on the
                // first frame.
                if (sound <= 0.1f)
                {
                    bkgMusic_source.Stop();
                    yield break;
                }

                bkgMusic_source.volume = sound;

                yield return new WaitForEndOfFrame();
            }
        }

        public void ContinueBkgMusic()
        {
            if (bkgMusic_source != null)
            {
                if(StopBkgMusicTimerIEnumerator != null)
                {
                    StopCoroutine(StopBkgMusicTimerIEnumerator);
                }
                bkgMusic_source.volume = GameSettingMgr.singleton.bg_music_value * 0.8f;
                bkgMusic_source.Play();
            }
        }

        [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
        public void playSoundEffect(string category_str, bool loop = false, bool ignorePause = false, bool isCover = true)
        {
            int index = clip_dict_keys.IndexOf(category_str);
            if (index == -1 || index >= clip_dict_values.Count || clip_dict_values[index] == null)
            {
                Debug.LogError("audio category : " + category_str + "  has none audio clip.");
                return;
            }

            // Counts active sources already playing this category, recording the shortest playback
            // time (the newest start) and the source furthest into its clip. A source's category
            // comes from IndexOf on its clip, so when keys share a clip the first key matches.
            int currentClipUseNum = 0;
            float currentMinTime = 100;
            AudioSource currentMaxTimeSource = null;
            for (int i = 0; i < sources.Count; i++)
            {
                AudioSource s = sources[i];
                if (s != null && s.gameObject.activeSelf == true)
                {
                    int index_se = clip_dict_values.IndexOf(s.clip);
                    if (index_se != -1 && index_se < clip_dict_keys.Count)
                    {
                        string str = clip_dict_keys[index_se];

                        if (str == category_str)
                        {
                            currentClipUseNum++;
                            if (currentMinTime > s.time)
                            {
                                currentMinTime = s.time;
                            }

                            if (currentMaxTimeSource == null)
                            {
                                currentMaxTimeSource = s;
                            }
                            else
                            {
                                if (currentMaxTimeSource.time < s.time)
                                {
                                    currentMaxTimeSource = s;
                                }
                            }
                        }
                    }
                }
            }
            // A looping request never adds a second instance of a category that is already
            // playing.
            if (loop == true && currentClipUseNum > 0)
            {
                return;
            }
            // At the limit of 2, isCover restarts the furthest-along source with the new settings;
            // otherwise the request is dropped.
            if (currentClipUseNum >= max_same_clip && currentMaxTimeSource != null)
            {
                if (isCover)
                {
                    currentMaxTimeSource.gameObject.SetActive(true);
                    currentMaxTimeSource.loop = loop;
                    currentMaxTimeSource.ignoreListenerPause = ignorePause;
                    currentMaxTimeSource.clip = clip_dict_values[clip_dict_keys.IndexOf(category_str)];
                    // Volume falls to 70% when the newest instance began within 0.5 s. For
                    // example, instances at 0.3 s and 1.2 s make the 1.2 s one restart at 0.7 ×
                    // sound_value.
                    if (currentMinTime > 0.5f)
                    {
                        currentMaxTimeSource.volume = GameSettingMgr.singleton.sound_value * 0.9f;
                    }
                    else
                    {
                        currentMaxTimeSource.volume = GameSettingMgr.singleton.sound_value * 0.7f;
                    }
                    currentMaxTimeSource.Play();
                }
                return;
            }
            // Below the limit, the first inactive pooled source is taken; failing that, a new one
            // is created under this object with the stored effect mute flag.
            AudioSource source = null;
            for (int i = 0; i < sources.Count; i++)
            {
                AudioSource s = sources[i];
                if (s != null)
                {
                    if (s.gameObject.activeSelf == false)
                    {
                        source = s;
                        break;
                    }
                }
            }
            if (source == null)
            {
                GameObject soundGo = new GameObject();
                soundGo.AddComponent<AudioSource>();
                soundGo.transform.parent = transform;
                source = soundGo.GetComponent<AudioSource>();
                source.mute = isSoundEffectMute;
                sources.Add(source);
            }

            source.gameObject.SetActive(true);
            source.loop = loop;
            source.ignoreListenerPause = ignorePause;
            source.clip = clip_dict_values[clip_dict_keys.IndexOf(category_str)];
            // One instance at 0.2 s gives a count of 1 and a minimum of 0.2, so this source plays
            // at 0.7 × sound_value; with no instance it plays at 0.9 ×.
            if (currentClipUseNum > 0 && currentMinTime < 0.5f)
            {
                source.volume = GameSettingMgr.singleton.sound_value * 0.7f;
            }
            else
            {
                source.volume = GameSettingMgr.singleton.sound_value * 0.9f;
            }
            source.Play();
        }

        public void stopSoundEffect(string category_str)
        {
            // Stops every pooled source holding the key's first clip, inactive ones included, and
            // Update then deactivates them. Sources holding that clip under another key stop too,
            // and an absent key leaves clip null.
            AudioClip clip = null;
            for (int i = 0; i < clip_dict_keys.Count; i++)
            {
                string key = clip_dict_keys[i];
                if (key == category_str)
                {
                    clip = clip_dict_values[i];
                    break;
                }
            }
            for (int i = 0; i < sources.Count; i++)
            {
                AudioSource s = sources[i];
                if (s != null && s.clip == clip)
                {
                    s.Stop();
                }
            }
        }

        public void SetIsMute(bool mute)
        {
            isBkgMusicMute = mute;
            SetAllSoundEffectIsMute(mute);

            if (bkgMusic_source != null)
            {
                bkgMusic_source.mute = mute;
            }
        }

        public void SetAllSoundEffectIsMute(bool mute)
        {
            isSoundEffectMute = mute;
            for (int i = 0; i < sources.Count; i++)
            {
                AudioSource s = sources[i];
                if (s != null)
                {
                    s.mute = mute;
                }
            }
        }

        /// <summary>
        /// Uses the same 0.8 factor as playback but stores nothing, so the next play or
        /// ContinueBkgMusic reads the setting again.
        /// </summary>
        public void SetBgMusicVolume(float value)
        {
            if (bkgMusic_source != null)
            {
                bkgMusic_source.volume = value * 0.8f;
            }
        }

        /// <summary>
        /// Returns the scaled volume: 0.4 after SetBgMusicVolume(0.5), the faded level during a
        /// fade, and 0 before any music exists.
        /// </summary>
        public float GetBgmVolume()
        {
            if (bkgMusic_source != null)
            {
                return bkgMusic_source.volume;
            }
            return 0;
        }

        /// <summary>
        /// playSoundEffect resets each source's volume from the settings on every play.
        /// </summary>
        public void SetSoundEffectVolume(float value)
        {
            for (int i = 0; i < sources.Count; i++)
            {
                AudioSource s = sources[i];
                if (s != null)
                {
                    s.volume = value * 0.9f;
                }
            }
        }

        void OnApplicationFocus(bool hasFocus)
        {
            // In scenes whose names contain none of these strings, losing focus pauses playing
            // music and sets the flag. Regaining focus plays it again only if the flag shows this
            // handler paused it.
            string scene_name = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
            // load scene ignore
            if(scene_name.Contains("LoadData")
                || scene_name.Contains("StatisticUI")
                || scene_name.Contains("GeniusUI")
                || scene_name.Contains("LoadProfile")
                || scene_name.Contains("OffLineScene")
                || scene_name.Contains("ReconnectScene")
                )
            {
                return;
            }
            if(bkgMusic_source != null && bkgMusic_source.clip != null)
            {
                if(hasFocus && !bkgMusic_source.isPlaying && isLoseFocuseStopMusic)
                {
                    isLoseFocuseStopMusic = false;

                    bkgMusic_source.Play();
                }
                else if(!hasFocus && bkgMusic_source.isPlaying && !isLoseFocuseStopMusic)
                {
                    isLoseFocuseStopMusic = true;

                    bkgMusic_source.Pause();
                }
            }
        }
    }
}
