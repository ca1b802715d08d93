/*
 * Counts frames between half-second checks of real time and shows their average rate as white text
 * whose size follows the screen width.
 */
using UnityEngine;

public class ShowFPS : MonoBehaviour {
	private float m_LastUpdateShowTime = 0f;

	private float m_UpdateShowDeltaTime = 0.5f;

	private int m_FrameUpdate = 0;

	private float m_FPS = 0;

	private GUIStyle guiStyle = new GUIStyle(); //create a new variable
						       
	private void OnGUI()
	{
		// Font height is one fiftieth of the screen width, so a 1920-pixel-wide screen gives
		// 38-pixel text placed 114 pixels down.
		int size = Screen.width / 50;
		guiStyle.normal.textColor = Color.white;
		guiStyle.fontSize = size;
		GUI.Label(new Rect(0,size * 3,200, size), "FPS: " + m_FPS.ToString("f2"),guiStyle);
	}

	void Update () {

		++m_FrameUpdate;

		if(Time.realtimeSinceStartup - m_LastUpdateShowTime >= m_UpdateShowDeltaTime)
		{
			// For example, 30 frames counted over 0.5 seconds gives 60.00.
			m_FPS = m_FrameUpdate / (Time.realtimeSinceStartup - m_LastUpdateShowTime);
			m_FrameUpdate = 0;
			m_LastUpdateShowTime = Time.realtimeSinceStartup;
		}
	}
}
