using UnityEngine;

public class C_RuinsChunkManager : MonoBehaviour {
    public static C_RuinsChunkManager m_Instance { get; private set; }
    public bool m_Done;
    public GameObject m_pChunkPrefab;
    public int m_ChunksX;
    public int m_ChunksZ;
    public int m_ChunkSideSize;
    public GameObject[] m_pChunks;

	// Use this for initialization
	void Awake () 
    {
        m_Instance = this;
        m_Done = false;
	}

    void Start()
    {
        m_ChunksX = C_WorldManager.m_Instance.m_ChunksX;
        m_ChunksZ = C_WorldManager.m_Instance.m_ChunksZ;

        // Integer division: a width of 100 over 3 chunks gives 33, leaving the last column of
        // cells unbuilt.
        m_ChunkSideSize = C_WorldManager.m_Instance.m_DimX / C_WorldManager.m_Instance.m_ChunksX;
    }

    public void Regenerate()
    {
        m_Done = false;
        // Only clears chunks; m_Done false lets Update rebuild them once the ruins maker is done
        // again.
        for (int i = 0; i < transform.childCount; ++i)
        {
            Destroy(transform.GetChild(i).gameObject);
        }
        if (C_Player.m_Instance == null)
        {
            return;
        }
       // put player back to starting place
        C_Player.m_Instance.transform.position = new Vector3(338, 15, 338);

    }
	// Update is called once per frame
	void Update () 
    {
        if (!m_Done)
        {
            if (C_RuinsMaker.m_Instance.m_Done)
            {
                m_Done = true;
                MakeChunks();
            }
        }
	}

    void MakeChunks()
    {
		int x, z;
        Vector3 position;
		GameObject pGameObject;
        float scale = C_WorldManager.m_Instance.m_Scale;
        scale *= m_ChunkSideSize;

		for (x = 0; x < m_ChunksX; ++x)
		{
			for (z = 0; z < m_ChunksZ; ++z)
			{
                position = new Vector3(x*scale,0,z*scale);
                // using new parenting system so dont rely on worldspace pos, used y to debug sometimes
                position = Vector3.zero;
				pGameObject = Instantiate(m_pChunkPrefab, position, Quaternion.identity) as GameObject;

                pGameObject.transform.parent = transform;			

                pGameObject.name = "Chunkx" + x + "z" +z;

                 C_RuinsChunk pRuinsChunk = pGameObject.GetComponent<C_RuinsChunk>();
                // spawn ruins and set offsets to pick out right area for this chunk
                pRuinsChunk.m_DimX = m_ChunkSideSize;
                pRuinsChunk.m_DimZ = m_ChunkSideSize;
                // Chunk (2,1) with side 16 covers cells x 32-47, z 16-31.
                pRuinsChunk.m_OffsetX = x * m_ChunkSideSize;
                pRuinsChunk.m_OffsetZ = z * m_ChunkSideSize;
            }
		}
    }
}
