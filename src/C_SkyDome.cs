/*
 * Keeps a sky dome centred under the player on the ground plane and drags a cloud object, found by
 * name, along with it horizontally. It also scrolls the dome texture sideways. It fades its first
 * material out as its second fades in, following the alpha of the sun manager's colour.
 */
using UnityEngine;

public class C_SkyDome : MonoBehaviour
{



    public float scrollSpeed = 0.001f;

    public float uv;

    public Color m_Color;


    public GameObject m_pClouds;

    bool m_GotClouds;


    // Use this for initialization
    void Start()
    {

        scrollSpeed = 0.001f;

        m_GotClouds = false;
        m_pClouds = null;

    }

    void GetClouds()
    {


        // This runs every frame the player exists until the search succeeds, because m_GotClouds
        // stays false while Find returns null.
        m_pClouds = GameObject.Find("Cloud Handler");
        if (m_pClouds != null)
        {
            m_GotClouds = true;
        }
    }
	
	// Update is called once per frame
	void Update () {
        Vector3 vXY;
        if(C_Player.m_Instance != null)
        {
       

        vXY = C_Player.m_Instance.transform.position;
        vXY.y = 0.0f;

        transform.position = vXY;

        if(m_GotClouds)
        {
            Vector3 vCloudpNew = m_pClouds.transform.position;
            vCloudpNew.x = vXY.x;
            vCloudpNew.z = vXY.z;
            m_pClouds.transform.position = vCloudpNew;
        }
        else
        {
            GetClouds();
        }

  

        }



        uv += scrollSpeed * Time.deltaTime;
        // This wraps the offset back below 1. For example, 1.0004 becomes 0.0004.
        if (uv > 1.0f)
        {
            uv--;
        }

        renderer.material.mainTextureOffset = new Vector2(uv, 0);


        m_Color.a = C_SunManager.m_Instance.m_SunColor.a;

        Color cDay = new Color(1.0f, 1.0f, 1.0f, 1.0f-m_Color.a);

        // Index 0 gets alpha 1 minus a and index 1 gets a, so the renderer needs at least two
        // shared materials. Editing shared materials affects every renderer that uses them.
        Material[] rtn = renderer.sharedMaterials;
        rtn[0].SetColor("_Color", cDay);
        rtn[1].SetColor("_Color", m_Color);
        renderer.sharedMaterials = rtn;


	}
}
