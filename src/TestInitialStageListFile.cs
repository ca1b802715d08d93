/*
 * Exposes a build-settings refresh flag and an InitialStageListFile method whose body is empty.
 */
using UnityEngine;

#pragma warning disable

public class TestInitialStageListFile : MonoBehaviour {

    [Tooltip("是否刷新BuildSetting中的场景，正常不需要勾选")]
    public bool isReflashBuildSettings;

    public void InitialStageListFile() {
    }
}
