/*
 * Builds the terrain for one rectangle of the shared height map once C_RuinsMaker reports it is
 * finished, and sinks it during the end game. ReBuildScene spawns a block prefab per cell, sized
 * by height and picked by which neighbours are lower, and lets C_SceneryMaker add grass. It then
 * merges the blocks and grass into two meshes through CombineMeshes and scatters power-ups. The
 * chunk manager that spawns the chunk sets its offsets and dimensions.
 */
using UnityEngine;

public class C_RuinsChunk : MonoBehaviour {

    /// <summary>
    /// The build loops start at these height-map indices.
    /// </summary>
    public int m_OffsetX;
    public int m_OffsetZ;
    public int m_DimX;
    public int m_DimZ;
    /// <summary>
    /// Set once the build has run, so the rebuild happens only once and the sinking code only acts
    /// on built chunks.
    /// </summary>
    public bool m_Done;
	/// <summary>
	/// Three block variant sets indexed by the 0–15 neighbour mask, so each set needs 16 entries.
	/// </summary>
	public GameObject[] m_pCubes;
	public GameObject[] m_pCubes2;
	public GameObject[] m_pCubes3;
	public Material m_pCubeMaterial;
	public Material m_pGrassMaterial;

	public GameObject m_pPowerUp1;

	void Start () 
    {
       
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (!m_Done)
        {
            // Polls every frame until the height map is ready, then builds once.
            if (C_RuinsMaker.m_Instance.m_Done)
            {
                m_Done = true;
                ReBuildScene();
            }
        }
		// end game update
		if (m_Done && C_Player.m_Instance != null && C_Player.m_Instance.m_EndGame)
		{
			Vector3 pos = transform.position;
			// Moves down at a constant rate per second while the end-game flag is set.
			pos.y -= (C_Player.m_Instance.m_SinkSpeed *Time.deltaTime);
			transform.position = pos;

			Vector3 eulers = transform.eulerAngles;
			transform.eulerAngles = eulers;
		}
	}

	void ReBuildScene()
	{
		C_SceneryMaker pSceneryMaker = transform.GetComponent<C_SceneryMaker>();

		//clear last scene
		for (int i = 0; i < transform.childCount; ++i)
		{
			// Destroy takes effect at the end of the frame, so childCount stays stable during this
			// loop.
			Destroy (transform.GetChild (i).gameObject);
		}

		//build new scene
		// create holders for instances
		GameObject pCubesHolder = new GameObject("CubeHolder");
		// The cube holder gets a collider so the merged blocks are solid; the grass holder below
		// gets none.
		pCubesHolder.AddComponent<MeshRenderer>();
		pCubesHolder.AddComponent<MeshFilter>();
		pCubesHolder.AddComponent<MeshCollider>();
		pCubesHolder.renderer.material = m_pCubeMaterial;
		pCubesHolder.transform.parent = transform;

		GameObject pGrassHolder = new GameObject("GrassHolder");
		pGrassHolder.AddComponent<MeshRenderer>();
		pGrassHolder.AddComponent<MeshFilter>();
		pGrassHolder.renderer.material = m_pGrassMaterial;
		pGrassHolder.transform.parent = transform;
		// Handed over before the block loop so that the scenery maker has it when
		// CheckBlockForScenery is called for each block.
		pSceneryMaker.m_pGrassHolder = pGrassHolder;

		if(pCubesHolder == null)
		{
			Debug.Log("cant find cubesholder");
		}
		float scale = C_WorldManager.m_Instance.m_Scale;
		int cubetype = 0;
		float terraceandheight;
		GameObject pGameObject;
		Vector3 cubepos = Vector3.zero;

		for (int x = m_OffsetX; x < m_OffsetX + m_DimX; ++x)
        {
			for (int z = m_OffsetZ; z < m_OffsetZ + m_DimX; ++z)
			{
				// Cells at -1 or lower get no block.
				if (C_RuinsMaker.m_Instance.m_HeightMapArray[x,z] > -1)
				{
                    terraceandheight = C_RuinsMaker.m_Instance.m_HeightMapArray[x,z];
                    cubetype = 0;

					// Builds a mask of lower neighbours: z+1 adds 8, z-1 adds 4, x-1 adds 1 and
					// x+1 adds 2. A cell that is higher than its z+1 and x+1 neighbours gets 8+2 =
					// 10, and a cell with no lower neighbour gets 0.
					if (C_RuinsMaker.m_Instance.GetHeight(x,z + 1) < terraceandheight)	//N=8
					{
						cubetype+=8;
					}
                    if (C_RuinsMaker.m_Instance.GetHeight(x,z - 1) < terraceandheight)	//S=4
					{
						cubetype+=4;
					}
					if (C_RuinsMaker.m_Instance.GetHeight(x - 1,z) < terraceandheight)	//W=2 - these are swapped over here for some reason, think they have 2d vectors which confuse it
					{
						cubetype++;
					}
                    if (C_RuinsMaker.m_Instance.GetHeight(x + 1,z) < terraceandheight)  //E=1
					{
						cubetype+=2;
					}

					cubepos = new Vector3(x*scale,0,z*scale);
					// Integer Range gives 0–99. Values 71–99 pick the third set (29%), 31–70 the
					// second (40%) and 0–30 the first (31%).
					int variant = UnityEngine.Random.Range(0,100);
					if(variant > 70)
					pGameObject = Instantiate(m_pCubes3[cubetype], cubepos, Quaternion.identity) as GameObject;
					else if (variant > 30)
					pGameObject = Instantiate(m_pCubes2[cubetype], cubepos, Quaternion.identity) as GameObject;
					else 
					pGameObject = Instantiate(m_pCubes[cubetype], cubepos, Quaternion.identity) as GameObject;

					// Turns the height value into the block's world height. A value of 2 with
					// scale 2 gives (2+1)*2 = 6, and the same figure goes to the scenery maker.
					terraceandheight += 1;
					terraceandheight *= scale;
					pGameObject.transform.localScale = new Vector3(scale, terraceandheight, scale);
					pGameObject.transform.parent = pCubesHolder.transform;

					pGameObject.name = "Blockx" + x + "z" +z;
					pSceneryMaker.CheckBlockForScenery(x,z,terraceandheight,cubetype);
				}
			}
		}
		// combine in to creat renderable mesh
		CombineMeshes(pCubesHolder, pCubesHolder, true, false);
		// The grass merge gets upward normals and no collider, while the cube merge above keeps
		// its collider. Both run after all blocks exist, because the merge collects the holder's
		// children and then destroys them.
		CombineMeshes(pGrassHolder, pGrassHolder, false, true);

		// Runs after the merge; its raycast tests the island collider, not these blocks.
		DropPowerups();
    }

	/// <summary>
	/// Repeats the neighbour mask from ReBuildScene and drops a power-up on about 1% of the cells
	/// that have no lower neighbour.
	/// </summary>
	void DropPowerups()
	{
		int cubetype = 0;
		float terraceandheight;
		float scale = C_WorldManager.m_Instance.m_Scale;
		Vector3 position;
		GameObject pGameObject;

		Ray ray = new Ray();
		RaycastHit hit = new RaycastHit();
		ray.direction = new Vector3(0,-1,0);

		for (int x = m_OffsetX; x < m_OffsetX + m_DimX; ++x)
		{
			for (int z = m_OffsetZ; z < m_OffsetZ + m_DimX; ++z)
			{
				terraceandheight = C_RuinsMaker.m_Instance.m_HeightMapArray[x,z];
				cubetype = 0;
				
				if (C_RuinsMaker.m_Instance.GetHeight(x,z + 1) < terraceandheight)	//N=8
				{
					cubetype+=8;
				}
				if (C_RuinsMaker.m_Instance.GetHeight(x,z - 1) < terraceandheight)	//S=4
				{
					cubetype+=4;
				}
				if (C_RuinsMaker.m_Instance.GetHeight(x - 1,z) < terraceandheight)	//W=2 - these are swapped over here for some reason, think they have 2d vectors which confuse it
				{
					cubetype++;
				}
				if (C_RuinsMaker.m_Instance.GetHeight(x + 1,z) < terraceandheight)  //E=1
				{
					cubetype+=2;
				}

				// Range(0,100) > 98 is only true for 99, a 1 in 100 chance.
				if(cubetype == 0 && UnityEngine.Random.Range(0,100) > 98)
				{
					terraceandheight += 1;
					terraceandheight *= scale;
					
					// Skips this water tile only.
					if(terraceandheight < 0.25f)
					{
						continue;
					}

					position = new Vector3(x*scale,terraceandheight,z*scale);

					// pass this to the island collider to findout if this is the place to spawn powerup
					// otherwise powerup can float off in the water
					Vector3 rayheighttest = position;
					// Casts down from y=500 over 500 units, so it reaches down to y=0, and only
					// against the island collider.
					rayheighttest.y = 500;
					ray.origin = rayheighttest;
					if(C_IslandBase.m_Instance.gameObject.collider.Raycast(ray,out hit, 500))
					{
						// Only raises the power-up; if the island surface is lower, the block top
						// is kept.
						if(hit.point.y > terraceandheight)
						{
							position.y = hit.point.y;
						}
					}
					pGameObject = Instantiate(m_pPowerUp1, position, Quaternion.identity) as GameObject;

					pGameObject.transform.parent = transform;			
					pGameObject.name = "Powerup" + x + "z" +z;

				}
			}
		}
	}

	void CombineMeshes(GameObject holder , GameObject destination, bool hascollider, bool upnormals)
	{


		// Each mesh is paired with its localToWorldMatrix, so the merged vertices keep their world
		// placement.
		MeshFilter[] meshFilters = holder.GetComponentsInChildren<MeshFilter>();
		CombineInstance[] combine = new CombineInstance[meshFilters.Length];

		int i = 0;
		while (i < meshFilters.Length)
		{
			combine[i].mesh = meshFilters[i].sharedMesh;
			combine[i].transform = meshFilters[i].transform.localToWorldMatrix;
			i++;
		}

		destination.GetComponent<MeshFilter>().mesh = new Mesh();
		// The arguments merge everything into one submesh and apply each matrix.
		destination.GetComponent<MeshFilter>().mesh.CombineMeshes(combine, true, true);

		
		i = 0;
		while (i < holder.transform.childCount)
		{
			// The source blocks go once merged; their geometry now lives in the destination mesh.
			Destroy (holder.transform.GetChild (i).gameObject);
			i++;
		}
		if(upnormals)
		{
			Vector3[] normals = destination.GetComponent<MeshFilter>().mesh.normals;
			i = 0;
			while (i < normals.Length)
			{
				//turn teh normals up as we want to light the grass but not try to work out if its darker up the hill 
				normals[i].y = 1;
				// The normals are not renormalised, so (0.6, 0.8, 0) becomes (0.1, 1, 0), pointing
				// almost straight up.
				normals[i].x /=6;
				normals[i].z /=6;
				i++;
			}
			destination.GetComponent<MeshFilter>().mesh.normals = normals;
			destination.renderer.castShadows = false;
		}
		destination.gameObject.active = true;
		if(hascollider)
		{

			MeshCollider meshCollider = destination.GetComponent<MeshCollider> ();

			// The collider uses the combined mesh, so the ground stays solid after the individual
			// blocks are destroyed.
			meshCollider.sharedMesh = destination.GetComponent<MeshFilter> ().mesh;
		}	
	}
}
