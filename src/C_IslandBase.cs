using UnityEngine;

/// <summary>
/// The island under the ruins; its object carries the collider that scenery and powerups are
/// raised onto.
/// </summary>
public class C_IslandBase : MonoBehaviour
{
	public static C_IslandBase m_Instance { get; private set; }

	void Awake()
	{
		m_Instance = this;
	}
}
