/*
 * Swaps two sets of scene objects for a stage exit. ShowStageWay activates stageWayObjects and
 * deactivates sceneObjects, and HideStageWay does the reverse. Null or empty arrays and null
 * entries are skipped. Awake fills stageWay from the same object only when the inspector left it
 * unset, while GetStageWay always re-reads it.
 */
using UnityEngine;

namespace Solvenex
{
    public class StageWayObjects : MonoBehaviour
    {
        public Solvenex.StageWay stageWay;

        public GameObject[] stageWayObjects;

        public GameObject[] sceneObjects;

        void Awake()
        {
            if (stageWay == null)
            {
                stageWay = transform.GetComponent<Solvenex.StageWay>();
            }
        }

        public void GetStageWay()
        {
            // Unlike Awake, this overwrites a stageWay set in the inspector, with null if this
            // object has no StageWay.
            stageWay = transform.GetComponent<Solvenex.StageWay>();
        }

        public void ShowStageWay()
        {
            if (stageWayObjects != null && stageWayObjects.Length > 0)
            {
                foreach (GameObject go in stageWayObjects)
                {
                    if (go != null)
                    {
                        go.SetActive(true);
                    }
                }
            }

            if (sceneObjects != null && sceneObjects.Length > 0)
            {
                foreach (GameObject go in sceneObjects)
                {
                    if (go != null)
                    {
                        go.SetActive(false);
                    }
                }
            }
        }

        public void HideStageWay()
        {
            if (stageWayObjects != null && stageWayObjects.Length > 0)
            {
                foreach (GameObject go in stageWayObjects)
                {
                    if (go != null)
                    {
                        go.SetActive(false);
                    }
                }
            }
            // Hiding mirrors ShowStageWay, so calling the two in turn restores the first state.
            if (sceneObjects != null && sceneObjects.Length > 0)
            {
                foreach (GameObject go in sceneObjects)
                {
                    if (go != null)
                    {
                        go.SetActive(true);
                    }
                }
            }
        }
    }
}
