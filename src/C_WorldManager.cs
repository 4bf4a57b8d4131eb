using UnityEngine;

/// <summary>
/// Grid settings. m_Instance is set in Awake, so scenery makers can read m_Scale in their Start.
/// </summary>
public class C_WorldManager : MonoBehaviour
{


    public static C_WorldManager m_Instance { get; private set; }

    void Awake()
    {
        m_Instance = this;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    // GRID VARS
    public float m_Scale;
    public int m_DimX;
    public int m_DimZ;
    public int m_ChunksX;
    public int m_ChunksZ;
}
