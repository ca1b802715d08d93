using System.Collections.Generic;
using Solvenex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Start.Build;

namespace Start
{
    /// <summary>
    /// The prefabs an online run of two or more loads: each hero's quick-chat wheel (DialogMsgUI), the
    /// voice icons on the heroes' status panels (the own hero's microphone, the others' speaker) and the
    /// player's mark over each hero.
    /// </summary>
    public static partial class Prefabs
    {
        static void RegisterOnline()
        {
            for (int i = 0; i < (int)GameLanguage.None; i++)
                Resources.Register("UI/Game/DialogList_" + (GameLanguage)i, DialogList);
            Resources.Register("UI/Voice/MicUI", () => VoiceIcon("MicUI"));
            Resources.Register("UI/Voice/SoundUI", () => VoiceIcon("SoundUI"));
            Resources.Register("UI/UI_head_tips", HeadTip);
        }

        /// <summary>The marker over each hero telling which player it is (1P to 4P).</summary>
        static GameObject HeadTip()
        {
            HeadTips tips = Obj("UI_head_tips", null, typeof(SpriteRenderer), typeof(HeadTips)).GetComponent<HeadTips>();
            tips.sprite_1p = Resources.Load<Sprite>("UI/head_tips_1p");
            tips.sprite_2p = Resources.Load<Sprite>("UI/head_tips_2p");
            tips.sprite_3p = Resources.Load<Sprite>("UI/head_tips_3p");
            tips.sprite_4p = Resources.Load<Sprite>("UI/head_tips_4p");
            return tips.gameObject;
        }

        /// <summary>The quick-chat wheel: the centre slot and seven phrases, each with its highlight; the keys of
        /// the seven phrases and, last, the key that opens and closes it.</summary>
        static GameObject DialogList()
        {
            DialogMsgUI wheel = Obj("DialogList", null, typeof(RectTransform), typeof(DialogMsgUI)).GetComponent<DialogMsgUI>();
            wheel.dialog_list = new List<DialogMsgUnit>();
            wheel.key_list = new List<KeySpriteUI>();
            for (int i = 0; i < 8; i++)
            {
                DialogMsgUnit unit = Obj("dialog_" + i, wheel.transform, typeof(RectTransform), typeof(DialogMsgUnit)).GetComponent<DialogMsgUnit>();
                Obj("tips", unit.transform).AddComponent<TextMeshProUGUI>();
                unit.selected_image = Obj("selected", unit.transform).AddComponent<Image>();
                wheel.dialog_list.Add(unit);
                KeySpriteUI key = Obj("key_" + i, wheel.transform, typeof(KeySpriteUI)).GetComponent<KeySpriteUI>();
                key.key_image = key.gameObject.AddComponent<Image>();
                Obj("key_name", key.transform).AddComponent<TextMeshProUGUI>();
                wheel.key_list.Add(key);
            }
            return wheel.gameObject;
        }

        /// <summary>A voice icon: the logo that lights while a voice goes, the cross shown while the microphone is
        /// off, and its "open" animation, whose end hides the logo again.</summary>
        static GameObject VoiceIcon(string name)
        {
            VoiceUI icon = Obj(name, null, typeof(RectTransform), typeof(VoiceUI)).GetComponent<VoiceUI>();
            icon.logo_image = Obj("logo", icon.transform).AddComponent<Image>();
            icon.close_image = Obj("close", icon.transform).AddComponent<Image>();
            Anim(icon.gameObject, "idle", "open>idle@SoundAnimEnd");
            return icon.gameObject;
        }
    }
}
