/*
 * Settings asset that registers itself as CEngine.m_settings whenever Unity enables it.
 */
using UnityEngine;

[System.Serializable]
public class CEngineSettings : ScriptableObject {
	public LANGUAGES DefaultLanguage;
	public string ProjectName = string.Empty;
	public string ServerURL = string.Empty;
		
	public void OnEnable()
	{
		CEngine.m_settings = this;
	}
}
