using UnityEngine;

/// <summary>
/// The main camera; its object carries the Camera whose background the sun scripts colour.
/// </summary>
public class C_Camera : MonoBehaviour
{
	public static C_Camera m_Instance { get; private set; }

	void Awake()
	{
		m_Instance = this;
	}
}
