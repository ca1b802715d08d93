/*
 * Draws one slot of a genius tree in one of three states. Unknown shows a question-mark icon with
 * no level text and no lines. Visible means level 0: the icon is dimmed, the background grey and
 * the text reads "0/max". Active uses full colour, shows the connecting lines, and reads
 * "level/max" or a yellow "max". SetGeniusAndActived chooses visible or active from the genius's
 * Level, and LevelUp advances the bound genius and redraws it. level_text is looked up on demand
 * in several methods because they can run before Start.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
namespace Solvenex
{
	public class GeniusUnitUI : MonoBehaviour
	{
		public Image line;
		public Image line_1;
		public Image icon;
		public Image bg;
		public Sprite icon_sprite;
		public TextMeshProUGUI level_text;
		public Sprite question_sprite;
		public Genius genius { get; protected set; }

		/// <summary>
		/// Cached result of genius.IsCanLevelUp. It is false while no genius is bound, which blocks
		/// LevelUp in the unknown state.
		/// </summary>
		bool isCanLevelUp;


		void Start()
		{
			if (level_text == null)
			{
				level_text = transform.Find("level").GetComponent<TextMeshProUGUI>();
			}
		}

		public void SetUnActived()
		{
			if (level_text == null)
			{
				level_text = transform.Find("level").GetComponent<TextMeshProUGUI>();
			}
			genius = null;
			isCanLevelUp = false;

			// Native size is reapplied whenever the sprite changes, because the question-mark and
			// genius sprites can differ in size.
			icon.sprite = question_sprite;
			icon.SetNativeSize();
			icon.color = Color.white;
			bg.color = Color.white;
			level_text.enabled = false;
			line.enabled =false;
			if (line_1 != null)
			{
				line_1.enabled = false;
			}
		}

		public void SetGeniusAndActived(Genius g)
		{
			if (level_text == null)
			{
				level_text = transform.Find("level").GetComponent<TextMeshProUGUI>();
			}
			genius = g;
			isCanLevelUp = genius.IsCanLevelUp ();
			if (genius.Level == 0)
			{
				SetVisible ();
			}
			else
			{
				SetActived ();
			}
		}

		public void SetVisible()
		{
			if (level_text == null)
			{
				level_text = transform.Find("level").GetComponent<TextMeshProUGUI>();
			}
			icon.sprite = icon_sprite;
			icon.SetNativeSize();
			icon.color = new Color (0.13f, 0.13f, 0.13f, 0.615f);
			bg.color = new Color(0.537f, 0.537f, 0.537f);
			level_text.enabled = true;
			line.enabled = false;
			if (line_1 != null)
			{
				line_1.enabled = false;
			}
			level_text.color = Color.white;

			level_text.text = genius.Level + "/" + genius.MaxLevel;
		}

		public void SetActived()
		{
			if (level_text == null)
			{
				level_text = transform.Find("level").GetComponent<TextMeshProUGUI>();
			}
			icon.sprite = icon_sprite;
			icon.SetNativeSize();
			icon.color =  Color.white ;
			bg.color = Color.white;
			level_text.enabled = true;
			line.enabled = true;
			if (line_1 != null)
			{
				line_1.enabled = true;
			}
			// For example, Level 3 of MaxLevel 5 shows a white "3/5", while Level 5 of 5 shows a
			// yellow "max".
			if (genius.Level < genius.MaxLevel)
			{
				level_text.color = Color.white;
				level_text.text = genius.Level + "/" + genius.MaxLevel;
			}
			else
			{
				level_text.color = Color.yellow;
				level_text.text = "max";
			}
		}

		/// <summary>
		/// Fails when the cached flag is false or when the genius itself refuses. On success the
		/// flag is recomputed, so the next call depends on whether the new level can still rise.
		/// The slot is redrawn as active, which moves a level-0 slot out of the dimmed state.
		/// </summary>
		public bool LevelUp()
		{
			if (!isCanLevelUp)
			{
				return false;
			}
			if (genius.IsCanLevelUp())
			{
				genius.LevelUp ();
				isCanLevelUp = genius.IsCanLevelUp();
				SetActived ();
				return true;
			}
			return false;
		}


		/// <summary>
		/// Selection enlarges the icon, background and level text together to 1.2 times their size,
		/// and deselection restores a scale of one.
		/// </summary>
		public void BeSelected(bool isSelected)
		{
			if (level_text == null)
			{
				level_text = transform.Find("level").GetComponent<TextMeshProUGUI>();
			}
			if (isSelected == true)
			{
				icon.transform.localScale = new UnityEngine.Vector3 (1.2f,1.2f,1f);
				bg.transform.localScale = new UnityEngine.Vector3 (1.2f,1.2f,1f);
				level_text.transform.localScale = new UnityEngine.Vector3 (1.2f,1.2f,1f);
			}
			else
			{
				icon.transform.localScale = UnityEngine.Vector3.one;
				bg.transform.localScale =UnityEngine.Vector3.one;
				level_text.transform.localScale =UnityEngine.Vector3.one;
			}
		}

		public string GetIntro()
		{
			if (genius == null) 
			{
				return "????";
			}
			return genius.Intro;
		}

		public string GetName()
		{
			if (genius != null) 
			{
				return genius.Name;
			}
			return "????";
		}

		public string GetSoul()
		{
			if (genius == null) 
			{
				return "????";
			}
			// A LevelUpSoul result of -1 is shown as empty text; any other value is shown as its
			// number.
			if (genius.LevelUpSoul() == -1)
			{
				return string.Empty;
			}
			return genius.LevelUpSoul().ToString ();
		}
	}
}
