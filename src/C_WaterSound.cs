using UnityEngine;

/// <summary>
/// Follows the player in x and z at y 0. It needs a C_Player instance every frame.
/// </summary>
public class C_WaterSound : MonoBehaviour
{
    public static C_WaterSound m_Instance { get; private set; }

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

        //floor of the plane

        Vector3 vXY = C_Player.m_Instance.transform.position;
        vXY.y = 0.0f;


        transform.position = vXY;


    }
}
