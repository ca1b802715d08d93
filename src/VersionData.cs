/*
 * Stores profile, game and pun_version strings assigned in the inspector. The setters change them
 * only in the macOS or Windows editor, so player builds keep the serialized values. Reading
 * version or pun_version also copies the value into GameSettingMgr.singleton, so those getters
 * require that singleton to exist.
 */
using UnityEngine;

namespace Solvenex
{
	public class VersionData : MonoBehaviour
	{
		[SerializeField]
		private string m_profile_version;

		[SerializeField]
		private string m_version;

		[SerializeField]
		private string m_pun_version;

		public bool isNeedClearData = true;

		public string profile_version
		{
			get
			{
				return m_profile_version;
			}
			set
			{
				if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
				{
					m_profile_version = value;
				}
			}
		}

		public string pun_version
		{
			get
			{
				GameSettingMgr.singleton.pun_version = m_pun_version;
				return m_pun_version;
			}
			set
			{
				if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
				{
					m_pun_version = value;
				}
			}
		}

		public string version
		{
			get
			{
				GameSettingMgr.singleton.version = m_version;
				return m_version;
			}
			set
			{
				if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
				{
					m_version = value;
				}
			}
		}
	}
}
