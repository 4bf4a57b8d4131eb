/*
 * Sets up UniSky weather when the scene loads and lets keys blend between storm and clear weather.
 * Awake finds the UniSkyAPI object, instantiates the sky, and sets hour 9, ambient light, a storm
 * centre and soft sun shadows. It then destroys the objects named "Sky Handler" and "Moon Entity".
 * StartStorm and keys 0 and 2 queue gradual changes toward overcast, rain, storm, fog and
 * darkness, and key 1 queues a return toward clear skies.
 */
using UnityEngine;

public class C_UniSkyManager : MonoBehaviour
{
    UniSkyAPI uniSky;

    public float m_WindTurb;

    public static C_UniSkyManager m_Instance { get; private set; }


    // Use this for initialization
    void Awake()
    {
        m_Instance = this;
        m_WindTurb = 1.0f;
        // This lookup sits in Awake, so uniSky is set before any other script's Start can call
        // StartStorm. If no object named UniSkyAPI exists, Find returns null and this line fails.
        uniSky = GameObject.Find("UniSkyAPI").GetComponent("UniSkyAPI") as UniSkyAPI;
        uniSky.InstantiateUniSky();
        uniSky.SetTime(9);
        uniSky.SetAmbientLighting(new Color(0.3f, 0.3f, 0.5f, 0.1f));
        uniSky.SetStormCenter(new Vector3(1000, 0, 1000));

        uniSky.SetSunShadows(LightShadows.Soft);

        GameObject temp = GameObject.Find("Sky Handler");
        Destroy(temp);

        temp = GameObject.Find("Moon Entity");
        Destroy(temp);


    }

    public void StartStorm()
    {
        // These are the same targets and figures as the key 2 branch in Update.
        uniSky.LerpCloudCover(0.5f, 10000);// 0.5 dense overcast.... - 1.7 clear
        uniSky.LerpPrecipitationLevel(0.6f, 10000);

        uniSky.LerpStormCloudCover(-1, 20000);
        uniSky.LerpRainLevel(100.0f, 0.2f, 20000);

        



        uniSky.LerpStormLevel(150.0f, 0.4f, 40000);
        

        uniSky.LerpSunIntensity(0.2f, 20000);

        uniSky.LerpFogLevel(0.03f, 100000);
        uniSky.LerpAmbientLighting(new Color(0, 0, 0, 0), 20000);

        // The droplet buffer is emptied before the droplet level is blended up.
        uniSky.ClearDropletBuffer();
        uniSky.LerpDropletLevel(10, 40000);

    }




    // Update is called once per frame
    void Update()
    {



        // Key 0 sends the same targets as StartStorm with shorter figures, for example fog 20000
        // instead of 100000.
        if (Input.GetKeyDown(KeyCode.Alpha0))
        {
            uniSky.LerpCloudCover(0.5f, 5000);// 0.5 dense overcast.... - 1.7 clear
            uniSky.LerpPrecipitationLevel(0.6f, 5000);

            uniSky.LerpStormCloudCover(-1, 10000);
            uniSky.LerpRainLevel(100.0f, 0.2f, 10000);
            uniSky.LerpStormLevel(150.0f, 0.4f, 20000);


            uniSky.LerpSunIntensity(0.2f, 10000);

            uniSky.LerpFogLevel(0.03f, 20000);
            uniSky.LerpAmbientLighting(new Color(0, 0, 0, 0), 5000);

            uniSky.ClearDropletBuffer();
            uniSky.LerpDropletLevel(10, 20000);
        }

        // Key 2 repeats StartStorm's calls value for value.
        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            uniSky.LerpCloudCover(0.5f, 10000);// 0.5 dense overcast.... - 1.7 clear
            uniSky.LerpPrecipitationLevel(0.6f, 10000);

            uniSky.LerpStormCloudCover(-1, 20000);
            uniSky.LerpRainLevel(100.0f, 0.2f, 20000);
            uniSky.LerpStormLevel(150.0f, 0.4f, 40000);


            uniSky.LerpSunIntensity(0.2f, 20000);

            uniSky.LerpFogLevel(0.03f, 100000);
            uniSky.LerpAmbientLighting(new Color(0, 0, 0, 0), 20000);

            uniSky.ClearDropletBuffer();
            uniSky.LerpDropletLevel(10, 40000);
        }

        // Key 1 heads back to clear weather. It sets cloud cover to -1.8, brings rain, storm and
        // droplets to zero and fog to 0.01, and restores the ambient colour Awake sets.
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            uniSky.LerpCloudCover(-1.8f, 5000);// 0.5 dense overcast.... - 1.7 clear
            uniSky.LerpPrecipitationLevel(1.846868f, 5000);

            uniSky.LerpStormCloudCover(-1, 5000);
            uniSky.LerpRainLevel(0, 0, 10000);
            uniSky.LerpStormLevel(0, 0, 20000);

            uniSky.LerpSunIntensity(0.8553157f, 10000);

            uniSky.LerpFogLevel(0.01f, 20000);
            uniSky.LerpAmbientLighting(new Color(0.3f, 0.3f, 0.5f, 0.1f), 5000);

            uniSky.ClearDropletBuffer();
            uniSky.LerpDropletLevel(0, 20000);


        }





    }
}
