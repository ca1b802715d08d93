/*
 * Debug panel for choosing a test scene from an inspector-filled list and jumping to it. Awake
 * fills the level and type dropdowns from the enum values. ChangeList then rebuilds the scene
 * dropdown and tempSceneList together, in the same order, so the chosen dropdown index also
 * indexes tempSceneList. ShowUI must run before any action that uses testScene, because that is
 * where the Test_Scene object is found. Confirming copies the chosen SceneData into that object
 * after a short delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Solvenex{
    public class TestSceneUI : MonoBehaviour {
        [System.Serializable]
        public class SceneData{
            public string scene_name;
            public StageLevel level;
            public StageType type;
            public int stageIndex;
        }

        public Dropdown scenedropDown;
        public Dropdown leveldropDown;
        public Dropdown typedropDown;
        public Toggle isBossToggle;
        public Toggle isLevelToggle;
        public InputField gameRoundText;
        public List<SceneData> scene_name_list;
        /// <summary>
        /// Filtered view of scene_name_list that matches the scene dropdown's options one for one.
        /// </summary>
        private List<SceneData> tempSceneList;

        public bool isBoss = false;
        public bool isLevel = false;

        private DDSystem ddSystem;
        private UIMgr uiMgr;
        private float PressF11Timer = 0f;
        private bool isCanPressF11 = true;
        private Vector3 tar_pos = Vector3.zero;
        /// <summary>
        /// The panel is hidden by moving it far off screen rather than by deactivating it.
        /// </summary>
        private Vector3 far_pos = new Vector3(-10000f,0f,0f);
        /// <summary>
        /// Blocks a second confirm until the delayed scene switch has run.
        /// </summary>
        private bool isCanClick = true;
        private GameObject testThings;
        private TestScene testScene;
        // Use this for initialization
        void Awake () {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            uiMgr = GameObject.Find("UI_Root").GetComponent<UIMgr>();
            testThings = GameObject.Find("testThings");
            tempSceneList = new List<SceneData>();

            leveldropDown.ClearOptions();
            // Options are added in enum order for values 0 to 5, so a dropdown value can later be
            // cast straight back to StageLevel.
            for(int i=0;i<6;i++){
                Dropdown.OptionData temp_option = new Dropdown.OptionData(((StageLevel)i).ToString());
                leveldropDown.options.Add(temp_option);
            }
            leveldropDown.value = 0;
            leveldropDown.captionText.text = StageLevel.level_1.ToString();

            typedropDown.ClearOptions();
            for(int i=0;i<2;i++){
                Dropdown.OptionData temp_option = new Dropdown.OptionData(((StageType)i).ToString());
                typedropDown.options.Add(temp_option);
            }
            typedropDown.value = 0;
            typedropDown.captionText.text = StageLevel.level_1.ToString();
            // Builds the scene list once at start-up so the dropdown has entries before the panel
            // is first shown.
            ChangeList();
        }

        // Update is called once per frame
        void Update () {
            // Key 9 moves the main game UI off screen and key 0 puts it back at its local origin.
            if(Input.GetKeyDown(KeyCode.Alpha9)){
                uiMgr.gameUI.transform.localPosition = new Vector3(10000f, 10000f,0f);
            }
            if(Input.GetKeyDown(KeyCode.Alpha0)){
                uiMgr.gameUI.transform.localPosition = new Vector3(0f,0f,0f);
            }
            Update_Hotfix_1();
        }



        private void Update_Hotfix_1(){
        }
        private void Update_Hotfix_2(){
        }
        private void Update_Hotfix_3(){
        }
        public void ShowUI(){
            isCanPressF11 = false;
            PressF11Timer = 0f;
            // Looked up on every show, and only here, so killAllMonsters, Reborn and SetGameMode
            // need ShowUI to have run first.
            testScene = GameObject.Find("Test_Scene").GetComponent<TestScene>();
            if(testThings==null){
                testThings = GameObject.Find("testThings");
            }
            if(testThings!=null){
                // Turns the testThings object off while the panel is open.
                testThings.SetActive(false);
            }
            transform.localPosition = tar_pos;
            ChangeList();
            Debug.Log("ShowUI");
        }
        public void HideUI(){

            // Gives input back to the game when the panel closes.
            ddSystem.inputCtrl.IgnoreInput(false);
            isCanPressF11 = true;
            transform.localPosition = far_pos;
            Debug.Log("HideUI");
        }

        public void Comfirm(){
            if(!isCanClick){
                return;
            }
            isCanClick = false;
            // Valid as an index into tempSceneList because ChangeList fills both lists in the same
            // order.
            int idex = scenedropDown.value;
            TurnToScene(idex);
            HideUI();
        }
        public void SetGameMode(){
            string roundtext = gameRoundText.text; 
            int round = 1;
            // Text that does not parse as an integer leaves the round unchanged; nothing is sent.
            bool isCanSet = int.TryParse(roundtext,out round);
            if(isCanSet){
                testScene.SetGameRound(round);
            }

        }
        public void IsBoss(){
            isBoss = isBossToggle.isOn;
            ChangeList();
        }
        public void IsRoom(){
            isLevel = isLevelToggle.isOn;
            ChangeList();
        }
        public void OnLevelDropdownChange(){
            if(isLevel){
                ChangeList();
            }
        }
        /// <summary>
        /// The boss filter takes priority over the level filter; with neither set, every scene is
        /// listed. Each branch selects entry 0, so it expects at least one matching scene.
        /// </summary>
        private void ChangeList(){
            scenedropDown.options.Clear();
            scenedropDown.Hide();
            if(isBoss){
                tempSceneList.Clear();
                for(int i=0;i<scene_name_list.Count;i++){
                    // A case-sensitive match on the two spellings "Boss" and "boss" only.
                    if(scene_name_list[i].scene_name.Contains("Boss")||scene_name_list[i].scene_name.Contains("boss")){
                        tempSceneList.Add(scene_name_list[i]);
                    }
                }
                for(int i=0;i<tempSceneList.Count;i++){
                    Dropdown.OptionData temp_option = new Dropdown.OptionData(tempSceneList[i].scene_name);
                    scenedropDown.options.Add(temp_option);
                }
                scenedropDown.value = 0;
                scenedropDown.captionText.text = tempSceneList[0].scene_name;
            }
            else if (isLevel){
                tempSceneList.Clear();
                // Valid because the dropdown options were built from the enum in index order.
                StageLevel level = (StageLevel)leveldropDown.value;
                StageType type = (StageType)typedropDown.value;
                for(int i=0;i<scene_name_list.Count;i++){
                    if(level == StageLevel.level_1&&scene_name_list[i].scene_name.Contains("Level1")){
                        tempSceneList.Add(scene_name_list[i]);
                    }
                    else if(level == StageLevel.level_2&&scene_name_list[i].scene_name.Contains("Level2")){
                        tempSceneList.Add(scene_name_list[i]);
                    }
                    else if(level == StageLevel.level_3&&type == StageType.Normal&&scene_name_list[i].scene_name.Contains("LevelCave")){
                        tempSceneList.Add(scene_name_list[i]);
                    }
                    else if(level == StageLevel.level_3&&type == StageType.DLC&&scene_name_list[i].scene_name.Contains("LevelIceCave")){
                        tempSceneList.Add(scene_name_list[i]);
                    }
                    else if(level == StageLevel.level_4&&scene_name_list[i].scene_name.Contains("Level3")){
                        tempSceneList.Add(scene_name_list[i]);
                    }
                    else if(level == StageLevel.level_5&&scene_name_list[i].scene_name.Contains("Level4")){
                        tempSceneList.Add(scene_name_list[i]);
                    }
                    else if(level == StageLevel.level_hidden&&scene_name_list[i].scene_name.Contains("level6")){
                        tempSceneList.Add(scene_name_list[i]);
                    }
                }
                for(int i=0;i<tempSceneList.Count;i++){

                    Dropdown.OptionData temp_option = new Dropdown.OptionData(tempSceneList[i].scene_name);
                    scenedropDown.options.Add(temp_option);
                }
                scenedropDown.value = 0;
                scenedropDown.captionText.text = tempSceneList[0].scene_name;
            }
            else{
                tempSceneList.Clear();
                for(int i=0;i<scene_name_list.Count;i++){
                    tempSceneList.Add(scene_name_list[i]);
                }
                for(int i=0;i<scene_name_list.Count;i++){
                    Dropdown.OptionData temp_option = new Dropdown.OptionData(scene_name_list[i].scene_name);
                    scenedropDown.options.Add(temp_option);
                }
                scenedropDown.value = 0;
                scenedropDown.captionText.text = scene_name_list[0].scene_name;
            }

        }
        private void TurnToScene(int index) {
            if (Application.isPlaying) {
                // The index is read against tempSceneList as it is now; the coroutine then
                // receives the SceneData itself.
                StartCoroutine(turnToSceneDelay(tempSceneList[index]));
            }
        }

        private IEnumerator turnToSceneDelay(SceneData data) {
            yield return new WaitForSeconds(0.1f);

            // All four fields are copied before TurnToScene is called, so that call sees the new
            // choice.
            testScene.test_scene = data.scene_name;
            testScene.gameLevel = data.level;
            testScene.gameType = data.type;
            testScene.stageIndex = data.stageIndex;
            testScene.TurnToScene();
            // Re-enables Comfirm only after the switch has been requested.
            isCanClick = true;
            
        }
        public void killAllMonsters(){
            testScene.CleanScene();
        }
        public void Reborn(){
            testScene.RevertGameOver();
        }

    }
}
