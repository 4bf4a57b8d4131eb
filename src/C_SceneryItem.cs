/*
 * Holds per-item scenery settings with defaults (orientation flags, scale, collider flag, height
 * band, rarity and base scale) and has no behaviour of its own.
 */
using UnityEngine;

public class C_SceneryItem : MonoBehaviour {

	public bool m_NormalsUp = false;
	public bool m_RotateTree = true;
	public Vector3 m_Scaler = new Vector3(1, 1, 1);
	public bool   m_HasCollider = true;
	public bool   m_Align = true;
	public float  m_MinHeight = .2f;
	public float  m_MaxHeight = 100;
	public float  m_RarityPercentage = 1;
	public float  m_BasicScale = 1;

	// Use this for initialization
	void Start () {
	
	}
}
