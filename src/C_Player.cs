using UnityEngine;

/// <summary>
/// The player. m_EndGame is set in the inspector; while it is on, the chunks sink by m_SinkSpeed a
/// second and the brazier lights.
/// </summary>
public class C_Player : MonoBehaviour
{
	public static C_Player m_Instance { get; private set; }

	public bool m_EndGame;
	public float m_SinkSpeed;

	void Awake()
	{
		m_Instance = this;
	}
}
