/*
 * Debug hotkey component for play sessions. Each frame, Update checks the function keys and calls
 * money, soul, monster, item, daily-task, DLC and test-panel actions on the cached DDSystem and
 * singletons. Key 0 toggles a small OnGUI overlay that shows the DLC state. The test scene panel
 * is loaded from Resources the first time it is shown or hidden, and then reused.
 */
using UnityEngine;
using Solvenex;

public class TestThings : MonoBehaviour {
    Solvenex.DDSystem ddSystem;
    Hero hero;
    bool isShowGui = false;

	// Use this for initialization
	void Start () {
        ddSystem = GameObject.Find("system").GetComponent<Solvenex.DDSystem>();
    }

    // Update is called once per frame
    private TestSceneUI _testSceneUI;
	void Update () {
        // Caches the first hero once one exists; until then, F1 has no hero to give money to.
        if(hero == null && ddSystem.heros.Count>0){
            hero = ddSystem.heros[0];
        }
        if(Input.GetKeyDown(KeyCode.F1)){
            addMoney();
        }
        if(Input.GetKeyDown(KeyCode.F2)){
            // Gives 1000 soul to every hero, while F1 gives 100 money only to the cached hero.
            addSoul();
        }
        if (Input.GetKeyDown(KeyCode.F3))
        {
            CleanScene();
        }
        if (Input.GetKeyDown(KeyCode.F4))
        {
            DailyTaskMgr.Instance.NewDailyTask();
        }
        if(Input.GetKeyDown(KeyCode.F5)){
            
            ShowTestSceneUI();
        }
        if(Input.GetKeyDown(KeyCode.F6)){
            HideTestSceneUI();
        }
        if(Input.GetKeyDown(KeyCode.F7)){
            ddSystem.propsMgr.GetPassPropsByConditonRandom(Props.PassiveType.Treasure,ConditionLevel.StageIndex);
        }
        if(Input.GetKeyDown(KeyCode.F8)){
            ddSystem.equipMgr.GetEquipmentByConditionRandom(Equipment.EquipType.ARMOR,ConditionLevel.StageLevel);
        }
        if(Input.GetKeyDown(KeyCode.F9)){
            ddSystem.equipMgr.GetEquipmentByConditionRandom(Equipment.EquipType.WEAPON,ConditionLevel.GameRound);
        }
        if(Input.GetKeyDown(KeyCode.F10)){
            ddSystem.propsMgr.GetActivePropsByRandom();
        }
        if(Input.GetKeyDown(KeyCode.F11)){
            // F11 unlocks and F12 locks the DLC content, and each then runs the DLC check again.
            ContentUnlockCtrl.Instance.UnlockDLCContent(true);
            DDSystem.Instance.CheckDLCContent_Test();
        }
        if(Input.GetKeyDown(KeyCode.F12)){
            ContentUnlockCtrl.Instance.UnlockDLCContent(false);
            DDSystem.Instance.CheckDLCContent_Test();
        }
        // TestSceneUI also reacts to key 0, so one press toggles this overlay and restores the
        // game UI.
        if (Input.GetKeyDown(KeyCode.Alpha0))
        {
            isShowGui = !isShowGui;
        }
    }

    private void OnGUI()
    {
        if (!isShowGui)
            return;
        GUILayout.Label("Owner DLC: " + (ContentUnlockCtrl.Instance.isCanPlayDLC ? "True" : "False"));
        // Online play reports the lobby's DLC setting; offline play reports the local unlock flag.
        if (GameSettingMgr.singleton.IsOnlinePlay())
        {
            GUILayout.Label("DLC: " + (NetworkMgr.punGameLobbyCtrl.canPlay_dlc ? "Open" : "Close"));
        }
        else
        {
            GUILayout.Label("DLC: " + (ContentUnlockCtrl.Instance.isCanPlayDLC ? "Open" : "Close"));
        }
    }

    private void addMoney(){
        ddSystem.bagMgr.GetBagSystem(hero.NetId).AddMoneyOnServer(100, true);
    }
    private void addSoul(){
        foreach(Hero h in ddSystem.heros){
            ddSystem.bagMgr.GetBagSystem(h.NetId).AddSoul(1000);
        }
    }
    public void CleanScene(){
        if (Application.isPlaying) {
            GameObject gms = GameObject.Find("system");
            if(gms){
                DDSystem ddSystem = gms.GetComponent<DDSystem>() as DDSystem;
				if (ddSystem)
				{

                    // Without the includeInactive argument, this finds only active monsters under
                    // the current stage's monster layer.
                    Monster[] monsters = ddSystem.stageCtrl.cur_stage.monster_layer.GetComponentsInChildren<Monster>();
					for (int i = 0; i < monsters.Length; i++)
					{
                        // Skips entries that Unity reports as destroyed.
                        if(monsters[i]){
                            monsters[i].die();
                        }
						
					}

				}


            }

        }
    }
    /// <summary>
    /// Creates the panel on first use under the UI root; the scale is reset because SetParent keeps
    /// the world transform by default.
    /// </summary>
    private void ShowTestSceneUI(){
        if(_testSceneUI == null){
            GameObject t_res = Resources.Load("UI/TestSceneUI") as GameObject;
            GameObject t_go = Object.Instantiate(t_res) as GameObject;
            t_go.transform.SetParent(UIMgr.Instance.transform);
            t_go.transform.localScale = Vector3.one;
            _testSceneUI = t_go.GetComponent<TestSceneUI>();
        }

        _testSceneUI.ShowUI();
    }
    private void HideTestSceneUI(){
        // Also creates the panel if it is missing, so HideUI always has an instance to act on.
        if(_testSceneUI == null){
            GameObject t_res = Resources.Load("UI/TestSceneUI") as GameObject;
            GameObject t_go = Object.Instantiate(t_res) as GameObject;
            t_go.transform.SetParent(UIMgr.Instance.transform);
            t_go.transform.localScale = Vector3.one;
            _testSceneUI = t_go.GetComponent<TestSceneUI>();
        }
        _testSceneUI.HideUI();
    }
    private void changeAppearance(){
        int testCheck = Random.Range(0, 10000);
        // Sends a random integer over the full int range to the appearance component's
        // CmdChangeAppearance method.
        hero.GetComponent<HumanAppearance>().SendMessage("CmdChangeAppearance", Random.Range(int.MinValue, int.MaxValue));
    }
    private void changeEquipment(){
        changeWeapon();
        changeArmor();
    }
    
    private void changeWeapon(){
        // Random.Range with int arguments excludes the upper bound, so the index always falls
        // within the weapons list.
        string id = ddSystem.equipMgr.weapons[Random.Range(0,ddSystem.equipMgr.weapons.Count)].itemName;
        Equipment equipment = ddSystem.itemDropSys.equip_dropSys.GetEquip(id);
        // The new equipment is placed at height 100 before being given to the hero.
        equipment.transform.position = new Vector3(0, 100, 0);
        hero.ChangeWeapon(equipment);
    }
    private void changeArmor(){
        string id = ddSystem.equipMgr.armors[Random.Range(0,ddSystem.equipMgr.armors.Count)].itemName;
        Equipment equipment = ddSystem.itemDropSys.equip_dropSys.GetEquip(id);
        equipment.transform.position = new Vector3(0, 100, 0);

        hero.ChangeArmor(equipment);
    }
}
