/*
 * Plays the clip at the given index on a new root-level GameObject with a non-looping AudioSource;
 * the index must be valid for clip_dict_values.
 */
using System.Collections.Generic;
using UnityEngine;
using OPS.Obfuscator.Attribute;

public class LoadingAudioEvent : MonoBehaviour
{
    public List<AudioClip> clip_dict_values;

    void Start()
    {

    }

    [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
    private void playSoundEffect(int index)
    {
        GameObject soundGo = new GameObject();
        AudioSource source = soundGo.AddComponent<AudioSource>();

        source.gameObject.SetActive(true);
        source.loop = false;
        source.ignoreListenerPause = false;
        source.clip = clip_dict_values[index];
        source.Play();
    }
}
