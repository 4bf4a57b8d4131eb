using UnityEngine;

/// <summary>
/// Kept across level loads, so the count of finished games carries from one game to the next.
/// </summary>
public class C_Persist : MonoBehaviour
{
	public static C_Persist m_Instance { get; private set; }

	public int m_TimesCompleted;

	void Awake()
	{
		m_Instance = this;
		DontDestroyOnLoad( this.transform.gameObject );
	}
}
