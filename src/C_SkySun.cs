/*
 * Runs a simple day cycle in which m_Rot climbs by m_Speed per second and restarts at 0 after
 * passing 1. Each quarter of the cycle blends two of the three colours. The result tints this
 * light, the camera background and the scene fog, while the object pitches through a full turn.
 */
using UnityEngine;

public class C_SkySun : MonoBehaviour
{
    public float m_Speed;

    public Color m_NoonColor;
    public Color m_DawnDuskColor;
    public Color m_MidnightColor;

    public float m_Stage;

    public float m_Lerp;
    public Color m_Color;

    public float m_Rot;


	// Use this for initialization
	void Start () {
        m_Stage = 0;
        m_Lerp = 0;
        m_Rot = 0;
	}
	
	// Update is called once per frame
	void Update () {

        m_Rot += Time.deltaTime * m_Speed;
        if (m_Rot > 1.0f)
        {
            // Resetting to 0 instead of subtracting 1 drops any overshoot.
            m_Rot = 0.0f;
        }

        // Example: m_Rot 0.6 falls in the third quarter, so m_Lerp = (0.6 - 0.5) * 4 = 0.4. That
        // is 40% of the way from the dawn/dusk colour to the midnight colour.
        if (m_Rot < 0.25f)
        {

            m_Lerp = m_Rot * 4.0f;
            m_Color = Color.Lerp(m_DawnDuskColor, m_NoonColor, m_Lerp);

        }
        else if (m_Rot >= 0.25f && m_Rot < 0.5f)
        {
            m_Color = m_NoonColor;
            m_Lerp = (m_Rot-0.25f) * 4.0f;
            m_Color = Color.Lerp(m_NoonColor, m_DawnDuskColor, m_Lerp);

        }
        else if (m_Rot >= 0.5f && m_Rot < 0.75f)
        {
            m_Color = m_NoonColor;

            m_Lerp = (m_Rot - 0.5f) * 4.0f;
            m_Color = Color.Lerp(m_DawnDuskColor, m_MidnightColor, m_Lerp);
        }
        else if (m_Rot >= 0.75f && m_Rot < 1.0f)
        {
            m_Color = m_NoonColor;


            m_Lerp = (m_Rot - 0.75f) * 4.0f;
            m_Color = Color.Lerp(m_MidnightColor, m_DawnDuskColor, m_Lerp);

        }



        // Pitch follows the cycle: m_Rot 0.25 gives 90 degrees.
        transform.eulerAngles = new Vector3(m_Rot * 360.0f, 0.0f, 0.0f);

        transform.light.color = m_Color;

        GameObject pCam = C_Camera.m_Instance.gameObject;
        pCam.camera.backgroundColor = m_Color;

        //change the global fog to go with the scenery 
        RenderSettings.fogColor = m_Color;
   

        

        GameObject pSky = GameObject.Find("sky");

	}
}
