/*
 * Scatters scenery prefabs over grid cells. CheckBlockForScenery is called with a cell's grid
 * coordinates, a base height and a cube type. For type 0 it rolls up to four placements of prefab
 * 0 and, more rarely, one of prefab 1 or 2. AddScenery turns the cell into a jittered world
 * position using the scale copied from C_WorldManager in Start, raises it onto the island collider
 * if that surface is higher, then randomizes size and heading and parents the copy.
 */
using UnityEngine;



public class C_SceneryMaker : MonoBehaviour
{

    public GameObject[] m_pSceneryPrefabs;


    public float m_Scale;


    public GameObject m_pGrassHolder;



    // Use this for initialization
    void Start()
    {

        m_Scale = C_WorldManager.m_Instance.m_Scale;

       

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void CheckBlockForScenery(int x, int z,float height, int cubetype)
    {


        int which = 0;
        if (cubetype == 0)
       {
            
            // Random.Range with ints excludes the upper bound, so values 41 to 99 pass. That is 59
            // of 100, and the four independent rolls give zero to four copies of prefab 0.
            if (Random.Range(0, 100) > 40)
            {
                AddScenery(x, z, height, 0, true);

            }

            if (Random.Range(0, 100) > 40)
            {
                AddScenery(x, z, height, 0, true);

            }

            if (Random.Range(0, 100) > 40)
            {
                AddScenery(x, z, height, 0, true);

            }

            if (Random.Range(0, 100) > 40)
            {
                AddScenery(x, z, height, 0, true);

            }


            // Values 91 to 99 pass, a 9% chance. Random.Range(1, 3) then yields 1 or 2, so
            // m_pSceneryPrefabs needs at least three entries.
            if (Random.Range(0, 100) > 90)
            {
                which = Random.Range(1, 3);

                AddScenery(x, z, height, which, false);

            }


           



        }

   
        

    }

    void AddScenery(int x, int z, float height, int which, bool grouped)
    {
        GameObject temp;
        C_SceneryItem tempitem = m_pSceneryPrefabs[which].GetComponent<C_SceneryItem>();


        // Example: with m_Scale 2, cell (3, 5) centres at x 6, z 10. The jitter of ±1 keeps the
        // item inside that cell.
        Vector3 pos = new Vector3(x * m_Scale, 0.0f, z * m_Scale);
        float offsetx = m_Scale * 0.5f;
        
       
        pos.x += Random.Range(-offsetx, offsetx);
        pos.z += Random.Range(-offsetx, offsetx);

        pos.y = height;

        Ray ray;
        RaycastHit hit;
        ray = new Ray();

        Vector3 vXY = pos;
        // The ray starts at y 500 and reaches 500 units down, so it can only find surfaces between
        // y 0 and y 500.
        vXY.y = 500.0f;

        ray.origin = vXY;
        ray.direction = new Vector3(0.0f, -1.0f, 0.0f);

        if(C_IslandBase.m_Instance.gameObject.collider.Raycast(ray, out hit, 500.0f))
        {

            // Placement only moves up: a hit below the given height leaves pos.y at height.
            if(hit.point.y > height)
            {
                pos.y = hit.point.y;
            }
        }


        temp = Instantiate(m_pSceneryPrefabs[which], pos, Quaternion.identity) as GameObject;



        Vector3 vScale = tempitem.m_Scaler;
        Vector3 vScaleRand = new Vector3(tempitem.m_BasicScale, tempitem.m_BasicScale, tempitem.m_BasicScale);
        // Each axis adds its own random offset within ±m_Scaler to the basic scale, so a copy can
        // be stretched unevenly.
        vScaleRand.x += Random.Range(-vScale.x, vScale.x);
        vScaleRand.y += Random.Range(-vScale.y, vScale.y);
        vScaleRand.z += Random.Range(-vScale.z, vScale.z);
        temp.transform.localScale = vScaleRand;


        if (grouped)
        {
            // Grouped items go under the grass holder, and the rest go under this object.
            temp.transform.parent = m_pGrassHolder.transform;

        }
        else
        {
            temp.transform.parent = this.transform;
        }

        float heading = Random.Range(0.0f, 360.0f);

        Vector3 vDir;
        vDir.y = 0.0f;
        vDir.x = Mathf.Sin(heading);
        vDir.z = Mathf.Cos(heading);
        // vDir lies in the XZ plane, so LookRotation yields only a turn about the up axis.
        temp.transform.rotation = Quaternion.LookRotation(vDir, new Vector3(0.0f, 1.0f, 0.0f));


        temp.name = "Scenery" + x + "z" + z;

    }

}
