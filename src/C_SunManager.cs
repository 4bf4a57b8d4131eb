/*
 * Drives the sun, and a moon light, from a 0 to 24 hour clock held in TIME. Each Update advances
 * TIME unless frozen, with F toggling the freeze. SetPosition then derives the sun's angles and
 * hands them to SetPosition2, which places and aims this object. SetColor blends sun, fog and moon
 * colours by hour and applies them to this light, the moon light, the camera background and the
 * scene fog. Awake publishes the instance; Start sets the dome radius, hour 8 and fog density.
 * ComputeAttenuation builds per-channel atmospheric attenuation from the stored angles.
 */
using UnityEngine;

public class C_SunManager : MonoBehaviour
{

    public Color m_SunNoonColor;
    public Color m_SunDawnDuskColor;
    public Color m_SunMidnightColor;

    public Color m_FogNoonColor;
    public Color m_FogDawnDuskColor;
    public Color m_FogMidnightColor;



    public float m_CycleSpeed;

    public float m_FogDensity = 0.005f;

    public Color m_SunColor;
    private Color m_FogColor;

    public Vector3 sunDirection = new Vector3();
    public Vector3 sunDirection2 = new Vector3();

    private Vector3 m_vDirection;
    private Vector3 m_vColor;

    
    
    
    // globe sun variables
   private float SolarAzimuth = 0.0f;
   private float solarAltitude = 0.0f;

   public Vector3 sunPosition;
   private float domeRadius = 0.0f;

   private float m_fTheta = 0.0f;
   private float m_fPhi = 0.0f;

   public  float rayleighLevel;

   public float TIME;

   public bool m_Freeze;

   /// <summary>
   /// Set in Awake so that other components, such as C_SkyDome reading m_SunColor, find it in their
   /// own Start or Update.
   /// </summary>
   public static C_SunManager m_Instance { get; private set; }

    // ALPHA Moon STUFF
    public Color m_MoonMidnightColor;
    public Light m_pMoonLight;
    public Color m_MoonColor;





   public void Awake()
   {
       C_SunManager.m_Instance = this;
   }



    // Use this for initialization
    void Start()
    {
        // This is the distance from the origin at which sunPosition is placed.
        domeRadius = 46125.0f;
        TIME = 8;
        SetColor();

        RenderSettings.fogDensity = m_FogDensity;

    }

    public void SetColor()
   {
           
       float lerp = 0.0f;
            // Hours 4 to 6 blend from midnight toward dawn and fade the moon to black. For
            // example, TIME 5 gives lerp 0.5.
            if (TIME > 4 && TIME <= 6)
            {
                lerp = TIME - 4.0f;
                
                // ease over 2 hours
                lerp/= 2.0f;

                m_SunColor = Color.Lerp(m_SunMidnightColor, m_SunDawnDuskColor, lerp);

                m_FogColor = Color.Lerp(m_FogMidnightColor, m_FogDawnDuskColor, lerp);
                
                
                // ALPHA moon stuff
                m_MoonColor = Color.Lerp(m_MoonMidnightColor, Color.black, lerp);

            }

            // This starts a new if chain. Hours from 8 to 16 and from 22 to 4 match no band, so
            // the colours keep the values set at the end of the previous band. Start's hour 8
            // gives lerp 1, which is full noon.
            if (TIME > 6 && TIME <= 8)
            {
                lerp = TIME - 6.0f;
                // ease over 2 hours
                lerp /= 2.0f;
                m_SunColor = Color.Lerp(m_SunDawnDuskColor, m_SunNoonColor, lerp);

                m_FogColor = Color.Lerp(m_FogDawnDuskColor, m_FogNoonColor, lerp);
            }
            else if (TIME > 16 && TIME <= 20)
            {
                // Example: TIME 18 gives lerp 2 / 4 = 0.5, halfway from noon to dawn/dusk.
                lerp = TIME - 16.0f;
                // ease over 4 hours
                lerp /= 4.0f;
                m_SunColor = Color.Lerp(m_SunNoonColor, m_SunDawnDuskColor, lerp);

                m_FogColor = Color.Lerp(m_FogNoonColor, m_FogDawnDuskColor, lerp);
            }
            else if (TIME > 20 && TIME <= 22)
            {
                lerp = TIME - 20.0f;
                // ease over 2 hours
                lerp /= 2.0f;

                m_SunColor = Color.Lerp(m_SunDawnDuskColor, m_SunMidnightColor, lerp);

                m_FogColor = Color.Lerp(m_FogDawnDuskColor, m_FogMidnightColor, lerp);
                // # ALPHA moon stuff
                m_MoonColor = Color.Lerp(Color.black, m_MoonMidnightColor, lerp);



            }
       

        // The moon colour changes only in the 4–6 and 20–22 bands and holds its value in between.
        light.color = m_SunColor;

      
     

       
        // # ALPHA moon stuff
        m_pMoonLight.color = m_MoonColor;





        GameObject pCam = C_Camera.m_Instance.gameObject;
        pCam.camera.backgroundColor = m_FogColor;

        //change the global fog to go with the scenery 
        RenderSettings.fogColor = m_FogColor;
   
      

    }




    // Update is called once per frame
    public void Update()
    {

        if (!m_Freeze)
        {
            // At m_CycleSpeed 1, TIME gains 0.1 hour per second, so a full day takes 240 seconds.
            TIME += 0.1f*Time.deltaTime* m_CycleSpeed;
        

            if (TIME > 24)
            {
                // Subtracting keeps the overshoot, so 24.05 becomes 0.05.
                TIME -= 24;
            }



        }

       
        // Position is computed before colour on every frame, even while frozen, so a frozen clock
        // holds both the sun and its colours still.
        SetPosition(TIME);

        transform.position = sunPosition;

        SetColor();




        if (Input.GetKeyDown(KeyCode.F))
        {
            m_Freeze = !m_Freeze;
        }



    }


    public void SetPosition(float fTime)
    {
         // With lat 80 and equal longitude and meridian, every lat term is a fixed constant. So f2
         // is fTime plus a constant offset, and f1 never changes.
         float lat = 80.0f;

         float tLongitude = 0.0f;
         float stdmeridian = 0.0f;



        // With g at 0, a is 0 and b is 1. Elevation then reduces to -d·f, which peaks when
        // cos(π·f2/12) is -1, at f2 = 12.
        float g = 0;

       

        float f2 = fTime + (0.170f * Mathf.Sin((4.0f * Mathf.PI * (lat - 80.0f)) / 373.0f)) -// equation of time TIME
             0.129f * Mathf.Sin((2.0f * Mathf.PI * (lat - 8.0f)) / 355.0f) +
             (12.0f * (tLongitude - stdmeridian) / Mathf.PI);


        float f1 = 0.4093f * Mathf.Sin((2.0f * Mathf.PI * (lat - 81.0f)) / 368.0f); // solar declination angle

        float a = Mathf.Sin(g);
        float b = Mathf.Cos(g);
        float c = Mathf.Sin(f1);
        float d = Mathf.Cos(f1);
        // Dividing by 12 turns 24 hours into 2π radians of hour angle.
        float e = Mathf.Sin((Mathf.PI * f2) / 12.0f); // f2 = updated local solar time
        float f = Mathf.Cos((Mathf.PI * f2) / 12.0f);// f2 = updated local solar time


        // calculate azimuth and elevation of the sun
        float thetaZ = 1.57079632679f - Mathf.Asin(a * c - b * d * f);
        float phiShadow = Mathf.Atan((-(d * e)) / ((b * c) - (a * d * f)));
        float phiShadow1 = -(d * e);
        float phiShadow2 = -((b * c) + (a * d * f));
        // Atan2 gives a full-circle azimuth, while phiShadow from Atan stays within ±π/2 and is
        // the value passed to SetPosition2.
        SolarAzimuth = Mathf.Atan2(phiShadow1, phiShadow2);
        solarAltitude = Mathf.Asin(a * c - b * d * f);


        SetPosition2(thetaZ, phiShadow);
   }

    public void SetPosition2(float fTheta, float fPhi)
    {


        m_fTheta = fTheta;
        m_fPhi = fPhi;


        float cosTheta = Mathf.Cos(m_fTheta);
        float sinTheta = Mathf.Sin(m_fTheta);
        float cosPhi = Mathf.Cos(m_fPhi);
        float sinPhi = Mathf.Sin(m_fPhi);

                                                         
        m_vDirection = new Vector3(sinTheta * cosPhi, cosTheta, sinTheta * sinPhi);

        float newPhi = (2.0f * Mathf.PI) - SolarAzimuth; // inverted for solar dome

        // sunDirection packs spherical coordinates rather than a direction: x is the radius, y the
        // azimuth and z the elevation, which sphericalToCartesian unpacks.
        sunDirection.x = domeRadius;
        sunDirection.y = newPhi;
        sunDirection.z = solarAltitude;
        sunPosition = sphericalToCartesian(sunDirection);

        sunDirection2 = calcDirection(m_fTheta, newPhi);

        // normalize it
            m_vDirection = Vector3.Normalize(m_vDirection);
            
      
            
        // LookAt takes a world point. sunDirection2 is a unit vector, so the object faces the
        // point one unit from the origin along it.
        transform.LookAt(sunDirection2);

    }

	// convert a preculated light theta and phi to a cartesian direction
	public Vector3 calcDirection(float thetaSun, float phiSun)
	{
		Vector3 sunDir;
		// thetaSun is a zenith angle, so π/2 minus it is the elevation. y takes the sine of the
		// elevation, and phiSun splits the horizontal part between x and z.
		sunDir.x = Mathf.Cos(Mathf.PI/2.0f-thetaSun) * Mathf.Cos(phiSun);
		sunDir.y = Mathf.Sin(Mathf.PI/2.0f-thetaSun);
		sunDir.z = Mathf.Cos(Mathf.PI/2.0f-thetaSun) * Mathf.Sin(phiSun);
		return sunDir.normalized;
	}

	public Vector3 sphericalToCartesian(Vector3 sunDir)
	{
		Vector3 sunDir2;
		// Example: radius 46125 at elevation π/2 gives y 46125 with x and z at 0.
		sunDir2.y = sunDir.x * Mathf.Sin(sunDir.z);
		float cz = sunDir.x * Mathf.Cos(sunDir.z);
		sunDir2.x = cz * Mathf.Cos(sunDir.y);
		sunDir2.z = cz * Mathf.Sin(sunDir.y);
		return sunDir2;
	}





    // RAYLEIGH SCATTERING stuff



    public void ComputeAttenuation()
    {
        // this is an implementation of preetham altmosphere readings

        float thetaS = 0;
        // The zenith angle is converted to degrees for the air-mass formula below.
        float TH2 = (m_fTheta / Mathf.PI) * 180.0f;
        thetaS = 93.885f - TH2;

        // m is the relative air mass. For example, zenith 0 gives thetaS 93.885, and m comes out
        // at about 0.9995.
        float m = 1.0f / (Mathf.Cos(m_fTheta) +(0.15f * Mathf.Pow(thetaS, -1.253f)));


        // Angstroma turbidity coefficient.
        float b = 0.6453945638f;

        float[] attenuation = new float[3];

       // rgb wavelegth
      float[] Lambda = new float[3];
        Lambda[0] = 0.650f;
        Lambda[1] = 0.570f;
        Lambda[2] = 0.475f;




        for (int i = 0; i < 3; i++)
        {
            // The Rayleigh depth scales with wavelength to the power -4.08, so blue at 0.475 is
            // dimmed more than red at 0.650. A higher sun raises m_vDirection.y and thins this
            // term.
            float tauR = Mathf.Exp(-m * (0.008735f * ((1.0f - m_vDirection.y) * rayleighLevel)) * Mathf.Pow(Lambda[i], -4.08f)); // using my sky vector rayleigh scattering



            float a1 = 1.3f;


            // When the sun's zenith angle passes 90 degrees, its cosine is negative and m can turn
            // negative, which zeroes that channel.
            if (m < 0)
            {
                attenuation[i] = 0.0f;
            }
            else
            {
                // This aerosol term uses exponent 1.3 and turbidity b, and it is multiplied into
                // the Rayleigh term.
                float tauM = Mathf.Exp(-m * b * Mathf.Pow(Lambda[i], -a1));
                attenuation[i] = tauR * tauM;


            }



        }

 
    }	




}
