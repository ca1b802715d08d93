/*
 * Shows a lobby member's nickname and avatar, building the avatar sprite from raw RGBA pixel data
 * fetched from PunGameLobbyCtrl. If no avatar data is available when Show runs, a coroutine checks
 * once more three seconds later. Show stops any earlier check first, so a reused unit does not
 * keep waiting on a previous call.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
namespace Solvenex
{
	public class LobbyMemberUnit : MonoBehaviour
	{
		public TextMeshProUGUI name_text;
		public Image avatar_image;
		public void Show(int player_index)
		{
			if (name_text == null)
			{
				name_text = transform.Find("name").GetComponent<TextMeshProUGUI>();
			}
			gameObject.SetActive(true);
			name_text.text = PunGameLobbyCtrl.GetPlayerInfo_NickName(player_index);
			Sprite sprite = GetAvatarFromString(player_index, 184, 184);
			if (sprite != null)
			{
				avatar_image.sprite = sprite;
			}
			else
			{
				avatar_image.sprite = null;
			}
			StopAllCoroutines();
			StartCoroutine(DelayCheckAvatar(player_index));
		}

		IEnumerator DelayCheckAvatar(int player_index)
		{
			yield return new WaitForSeconds(3);
			// The retry only fills an empty slot and never replaces an avatar already shown.
			if (avatar_image.sprite == null)
			{
				Sprite sprite = GetAvatarFromString(player_index, 184, 184);
				if (sprite != null)
				{
					avatar_image.sprite = sprite;
				}
			}
		}

		void OnDestroy()
		{
			StopAllCoroutines();
		}
		
		public virtual Sprite GetAvatarFromString(int index, int width, int height)
		{
			byte[] array;
			int width2;
			int height2;
			bool b = PunGameLobbyCtrl.GetPlayerInfo_AvatarData(index,out array, out width2, out height2);
			if (!b)
			{
				return null;
			}
			byte[] array2 = array;
			Sprite result = null;
			// The texture uses the data's own width and height, but the sprite rectangle uses the
			// requested width and height (184 by 184 from Show). The pixel data therefore has to
			// cover at least that area.
			Texture2D texture2D = new Texture2D(width2, height2, TextureFormat.RGBA32, false, true);
			texture2D.LoadRawTextureData(array2);
			texture2D.Apply();
			result = Sprite.Create(texture2D, new Rect(0, 0, width, height), new Vector2(width, height));
			return result;
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
