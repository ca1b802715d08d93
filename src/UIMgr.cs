using UnityEngine;
using UnityEngine.UI;

namespace Solvenex
{
    /// <summary>
    /// Manager on the UI root ("UI_Root"): holds the menus, the HUD parts and the canvases that the
    /// rest of the game reaches through UIMgr.Instance. A new root (spawned per language by
    /// UIChangeLanguageCtrl) takes over from the old one, which is destroyed.
    /// </summary>
    public class UIMgr : MonoBehaviour
    {
        public static UIMgr Instance { get; protected set; }

        public Camera uiCamera;

        public Transform gameUICanvas;
        public Transform menuUICanvas;
        public Transform forwardCanvas;
        public Transform otherUICanvas;
        public Transform dialog_layer;

        public SceneChange sceneChange;
        public GameUI gameUI;
        public UIGameLobby gameLobbyUI;
        public UIGameRoom gameRoomUI;
        public TipBoxMgr tipBoxMgr;
        public PotionTipsMgr potionTipMgr;
        public PauseMenu pauseMenu;
        public ReviveUIMgr reviveUIMgr;
        public SettingUI settingUI;
        public BossUICtrl bossUICtrl;
        public ManualUI manualUI;
        public BloodEdg bloodEdg;
        public MainMenu mainMenu;
        public RecordUI recordUI;
        public StartGameUI starGameUI;
        public GeniusUI geniusUI;
        public LocalCoopUI localCoopUI;
        public GameOverMenu gameOverMenu;
        public GameOverAnim gameOverAnim;
        public StatisticsUI statisticsUI;
        public StageName stageName;
        public MoneyValueMgr moneyValueMgr;

        /// <summary>
        /// The spinning icon shown while a scene loads.
        /// </summary>
        public GameObject loadingIcon;

        /// <summary>
        /// False while the game window has lost the focus; menus ignore mouse clicks then.
        /// </summary>
        [System.NonSerialized]
        public bool isFocuse = true;

        void Awake()
        {
            if (Instance != null && Instance != this)
            {
                // The root of the previous language or scene gives way to this one.
                Instance.transform.name = "UI_Root_wait2delete";
                Destroy(Instance.gameObject);
            }
            Instance = this;
            transform.name = "UI_Root";

            // Parts not set on the root are taken from its children.
            if (uiCamera == null) uiCamera = GetComponentInChildren<Camera>(true);
            if (forwardCanvas == null) forwardCanvas = transform.Find("Forward_Canvas");
            if (sceneChange == null) sceneChange = GetComponentInChildren<SceneChange>(true);
            if (gameUI == null) gameUI = GetComponentInChildren<GameUI>(true);
            if (gameLobbyUI == null) gameLobbyUI = GetComponentInChildren<UIGameLobby>(true);
            if (gameRoomUI == null) gameRoomUI = GetComponentInChildren<UIGameRoom>(true);
            if (tipBoxMgr == null) tipBoxMgr = GetComponentInChildren<TipBoxMgr>(true);
            if (potionTipMgr == null) potionTipMgr = GetComponentInChildren<PotionTipsMgr>(true);
            if (pauseMenu == null) pauseMenu = GetComponentInChildren<PauseMenu>(true);
            if (reviveUIMgr == null) reviveUIMgr = GetComponentInChildren<ReviveUIMgr>(true);
            if (settingUI == null) settingUI = GetComponentInChildren<SettingUI>(true);
            if (bossUICtrl == null) bossUICtrl = GetComponentInChildren<BossUICtrl>(true);
            if (manualUI == null) manualUI = GetComponentInChildren<ManualUI>(true);
            if (bloodEdg == null) bloodEdg = GetComponentInChildren<BloodEdg>(true);
            if (mainMenu == null) mainMenu = GetComponentInChildren<MainMenu>(true);
            if (recordUI == null) recordUI = GetComponentInChildren<RecordUI>(true);
            if (starGameUI == null) starGameUI = GetComponentInChildren<StartGameUI>(true);
            if (geniusUI == null) geniusUI = GetComponentInChildren<GeniusUI>(true);
            if (localCoopUI == null) localCoopUI = GetComponentInChildren<LocalCoopUI>(true);
            if (gameOverMenu == null) gameOverMenu = GetComponentInChildren<GameOverMenu>(true);
            if (gameOverAnim == null) gameOverAnim = GetComponentInChildren<GameOverAnim>(true);
            if (statisticsUI == null) statisticsUI = GetComponentInChildren<StatisticsUI>(true);
            if (stageName == null) stageName = GetComponentInChildren<StageName>(true);
            if (moneyValueMgr == null) moneyValueMgr = GetComponentInChildren<MoneyValueMgr>(true);
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        void OnApplicationFocus(bool hasFocus)
        {
            isFocuse = hasFocus;
        }

        /// <summary>
        /// Sizes the image to the sprite's proportions with its longer side maxSize.
        /// </summary>
        public static void SpriteScale(Image image, Sprite sprite, float maxSize)
        {
            if (image == null || sprite == null || image.rectTransform == null)
            {
                return;
            }
            float width = sprite.rect.width;
            float height = sprite.rect.height;
            float longer = Mathf.Max(width, height);
            if (longer <= 0f)
            {
                return;
            }
            image.rectTransform.sizeDelta = new Vector2(width / longer * maxSize, height / longer * maxSize);
        }

        public void SetLoadingIcon(bool isShow)
        {
            if (loadingIcon != null)
            {
                loadingIcon.SetActive(isShow);
            }
        }
    }
}
