/*
 * Moves every hero to the next stage once the gate has fired. TranslateToNextStage locks input,
 * starts a camera scroll, removes all tutor UI and then starts SetupToNextStage. After half a
 * second, SetupToNextStage places each hero beside gate_exit, snaps the camera to the exit and
 * scrolls it again, and optionally starts the tutor. After another half second it turns hero
 * position sync back on. ddSystem is looked up in Start, so Start must run before a translation is
 * triggered.
 */
using UnityEngine;
using System.Collections;

namespace Solvenex
{
    public class Chapter2_StageChangeCtrl : MonoBehaviour
    {
        public Transform gate;
        public Transform gate_exit;
        private DDSystem ddSystem;
        public GameObject tutor_obj;

        // Initialization
        void Start()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
        }
        public void TranslateToNextStage()
        {
            // IGNORE keeps heroes from receiving player input while the camera and heroes are
            // moved by script.
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;
            CameraCtrl cam = Camera.main.GetComponent<CameraCtrl>();
            cam.beginCamAct(DIR.RIGHT, 100f, 0.5f);

            TutorUI[] tutorUI_list = UIMgr.Instance.GetComponentsInChildren<TutorUI>();
            for (int i = 0; i < tutorUI_list.Length; i++)
            {
                Destroy(tutorUI_list[i].gameObject);
            }
            StartCoroutine(SetupToNextStage());
        }

        private IEnumerator SetupToNextStage()
        {
            // hero
            yield return new WaitForSeconds(0.5f);
            foreach (Hero hero in ddSystem.heros)
            {
                hero.toNextStage();
                hero.setToNextStageParam(1f, new Vector3(2, 0), true);
                Vector3 pos = gate_exit.transform.position;
                // randomY, between -0.5 and 0.2, spreads heroes vertically, and its absolute value
                // also shifts them right. For example, -0.4 places a hero 0.4 below and 0.4 to the
                // right of the exit.
                float randomY = Random.Range(-0.5f, 0.2f);
                pos.y += randomY;
                pos.x += Mathf.Abs(randomY);
                hero.transform.position = pos;
                hero.changeDir(1);
            }
            // camera
            Vector3 temp = Camera.main.transform.position;
            // The camera starts 15 units left of the exit at the exit's height, so the rightward
            // camera action that follows scrolls toward it.
            temp.x = gate_exit.transform.position.x - 15;
            temp.y = gate_exit.transform.position.y;
            Camera.main.transform.position = temp;
            Camera.main.GetComponent<CameraCtrl>().beginCamAct(DIR.RIGHT, 100f, 0.135f);
            // tutor
            if (tutor_obj != null)
            {
                tutor_obj.SendMessage("StatrTutor");
            }
            // Sync was turned off by the gate RPC before the move. It is turned back on only after
            // all heroes are placed and a further half second has passed.
            yield return new WaitForSeconds(0.5f);
            foreach (Hero hero in ddSystem.heros)
            {
                hero.IsSyncPos = true;
            }
        }
    }
}
