/*
 * Shows or clears one player seat and keeps track of who sits in it. ShowPlayer marks the seat
 * taken, stores the name and id, shows the player object and the controller tip, and redraws the
 * look from the seed. HidePlayer undoes all of that and also hides the change-face tip and the
 * selection mark. The queries answer from the stored fields, not from what is visible, and each
 * object field is null-checked before use, so any may be left unset.
 */
using UnityEngine;
using TMPro;

namespace Solvenex
{
    /// <summary>
    /// One seat of the co-op and room screens: the joined player's look (drawn from his seed), his
    /// name and photon id, the "change face" tip for the local player's seat, and the selection
    /// mark used to pick a player to kick.
    /// </summary>
    public class UI_ShowJoinedPlayer : MonoBehaviour
    {
        public HumanAppearance player_appearance;
        public GameObject player_obj;
        public TextMeshProUGUI nick_name_text;
        public GameObject controller_tips;
        public GameObject change_face_tips;
        public GameObject selected_obj;
        public GameObject join_tips;

        /// <summary>
        /// Kept apart from PlayerID, so a seat filled by the short ShowPlayer with id -1 still
        /// counts as taken.
        /// </summary>
        private bool isHadPlayer;
        private string nick_name = string.Empty;

        public int PlayerID { get; private set; } = -1;

        /// <summary>
        /// Only activates and places the seat; its occupant state is left as it was.
        /// </summary>
        public void Show(Vector3 pos)
        {
            gameObject.SetActive(true);
            transform.localPosition = pos;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void ShowPlayer(int seed, bool isController)
        {
            // For a seat with no name or photon id, the name is cleared and PlayerID becomes -1.
            ShowPlayer(seed, string.Empty, -1, isController);
        }

        public void ShowPlayer(int seed, string nickName, int playerId, bool isController)
        {
            isHadPlayer = true;
            nick_name = nickName;
            PlayerID = playerId;
            if (player_obj != null)
            {
                player_obj.SetActive(true);
            }
            if (nick_name_text != null)
            {
                nick_name_text.text = nickName;
            }
            if (controller_tips != null)
            {
                controller_tips.SetActive(isController);
            }
            ChangeFace(seed);
        }

        public void HidePlayer()
        {
            isHadPlayer = false;
            nick_name = string.Empty;
            PlayerID = -1;
            if (player_obj != null)
            {
                player_obj.SetActive(false);
            }
            if (nick_name_text != null)
            {
                nick_name_text.text = string.Empty;
            }
            if (controller_tips != null)
            {
                controller_tips.SetActive(false);
            }
            // The join tip is not touched here; only HideJoinTips hides it.
            HideChangeFaceTips();
            HideSelected();
        }

        public void ChangeFace(int seed)
        {
            if (player_appearance != null)
            {
                player_appearance.ResetAppearent(seed);
            }
        }

        public bool IsHadPlayer()
        {
            return isHadPlayer;
        }

        public bool IsPlayer(int playerId)
        {
            // The seat must be taken, so an empty seat (PlayerID -1) never matches IsPlayer(-1),
            // while a seat filled by the short ShowPlayer does.
            return isHadPlayer && PlayerID == playerId;
        }

        public string GetNickName()
        {
            return nick_name;
        }

        public void ShowChangeFaceTips()
        {
            if (change_face_tips != null)
            {
                change_face_tips.SetActive(true);
            }
        }

        public void HideChangeFaceTips()
        {
            if (change_face_tips != null)
            {
                change_face_tips.SetActive(false);
            }
        }

        /// <summary>
        /// The "press to join" tip of an empty seat.
        /// </summary>
        public void HideJoinTips()
        {
            if (join_tips != null)
            {
                join_tips.SetActive(false);
            }
        }

        public void ShowSelected()
        {
            if (selected_obj != null)
            {
                selected_obj.SetActive(true);
            }
        }

        public void HideSelected()
        {
            if (selected_obj != null)
            {
                selected_obj.SetActive(false);
            }
        }
    }
}
