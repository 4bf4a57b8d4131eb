/*
 * Keeps the brazier's particles hidden until the player's end-game flag is set. Then it shows
 * them, plays the thunder clip once, and loads the "menu" level when the player comes within 2
 * units of a point 3 units above the brazier.
 */
using UnityEngine;

public class C_StartBrazier : MonoBehaviour
{

    public GameObject m_pParticles;

    public AudioClip m_Thunder;

    public bool m_IsDone;


    // Use this for initialization
    void Start()
    {
        m_pParticles.SetActiveRecursively(false);

        m_IsDone = false;
    }

    // Update is called once per frame
    void Update()
    {

        if(C_Player.m_Instance != null && C_Player.m_Instance.m_EndGame)
        {
            m_pParticles.SetActiveRecursively(true);


            // m_IsDone stops the one-shot from replaying on every frame while the flag stays set.
            if (m_IsDone == false)
            {
                audio.PlayOneShot(m_Thunder);
                m_IsDone = true;
            }

            if(C_Player.m_Instance == null)
            {
                return;
            }
            Vector3 vLightPos = C_Player.m_Instance.transform.position;
            Vector3 vPos = this.transform.position;
            vPos.y += 3.0f;


            if(Vector3.Distance(vPos,vLightPos) < 2.0f)
            {
                Application.LoadLevel("menu");
            }


        }



    }
}
