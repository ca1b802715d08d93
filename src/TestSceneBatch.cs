/*
 * Steps through the scene names in testScenes_list one after another and persists across loads.
 * startTestBatch launches a coroutine that, for each name, waits out the current timer, waits
 * while paused, loads the scene as a level 1 normal stage, gives every hero 10000 hit points and
 * restarts the timer, using 40 seconds for names containing "boss". It also gives the ball under
 * the object named socker to the first hero. stopTestBatch ends the run at the coroutine's next
 * check, while pauseTestBatch and resumeTestBatch hold and release it between scenes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Solvenex;

#pragma warning disable

public class TestSceneBatch : MonoBehaviour {
	[HideInInspector]
	public List<string> testScenes_list = new List<string>();
	public float check_scene_interval = 20f;

	/// <summary>
	/// Seconds left before the next scene; it starts at 0, so the first scene loads right away.
	/// </summary>
	private float check_scene_timer = 0f;
    private bool isStartTest = false;
    private bool isTesting = false;
    /// <summary>
    /// Never reset, so a later startTestBatch continues from this index.
    /// </summary>
    private int cur_scene_index = 0;

	void Start() {
		DontDestroyOnLoad (gameObject);
	}

	void Update () {

	}

    public void startTestBatch() {
        isStartTest = true;
        isTesting = true;
        StartCoroutine(startTestBatchProcess());
        GameObject system_obj = GameObject.Find("system");
        DDSystem ddSystem = system_obj.GetComponent<DDSystem>();
        // Needs an object named socker with a Football on it or a child, and at least one hero.
        Football ball = GameObject.Find("socker").GetComponentInChildren<Football>();
        ball.HeroGetBall(ddSystem.heros[0]);
    }

    public void stopTestBatch() {
        // Only flags are cleared; the coroutine sees them and breaks after the current timer has
        // run out.
        if (isStartTest)
        {
            isStartTest = false;
            isTesting = false;
        }
    }

    public void pauseTestBatch()
    {
        isTesting = false;
    }

    public void resumeTestBatch()
    {
        isTesting = true;
    }
    private IEnumerator startTestBatchProcess() {

        yield return new WaitForEndOfFrame();
        while (cur_scene_index < testScenes_list.Count)
        {
            
            // With a 20-second interval at 60 frames per second, this countdown lasts about 1200
            // frames.
            while (check_scene_timer > 0)
            {
                check_scene_timer -= Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            if (!isStartTest)
                break;

            // Pausing takes effect only between scenes: the timer still runs out, then this loop
            // checks every half second until resumed.
            while (!isTesting)
            {
                yield return new WaitForSeconds(0.5f);
            }
            if (!isStartTest)
                break;

            check_scene_timer = check_scene_interval;
            GameObject ddSystem_obj = GameObject.Find("system");
            if (ddSystem_obj != null)
            {
                DDSystem ddSys = ddSystem_obj.GetComponent<DDSystem>();
                if (ddSys != null)
                {
                    ddSys.stageCtrl.setTestScene(testScenes_list[cur_scene_index], StageLevel.level_1, StageType.Normal, 0);
                    // Enters through the first exit way, or through the entry way when that slot
                    // is null.
                    if (ddSys.stageCtrl.cur_stage.exit_ways[0] != null)
                        ddSys.stageCtrl.StageWayActive(ddSys.stageCtrl.cur_stage.exit_ways[0]);
                    else
                        ddSys.stageCtrl.StageWayActive(ddSys.stageCtrl.cur_stage.entry_way);

                    for (int i = 0; i < ddSys.heros.Count; i++)
                    {
                        ddSys.heros[i].propertiesInspector.maxHp = 10000;
                        ddSys.heros[i].propertiesInspector.CurrentHp = 10000;
                    }
                }
            }
            if (testScenes_list[cur_scene_index].Contains("boss"))
            {
                // Replaces the interval set above, so boss scenes get 40 seconds before the next
                // scene.
                check_scene_timer = 40f;
            }
            cur_scene_index++;
        }
    }
}
