using UnityEngine;

/// <summary>
/// On the object named "MenuHandler"; starts the game level.
/// </summary>
public class C_MenuHandler : MonoBehaviour
{
	public void Play()
	{
		Application.LoadLevel(1);
	}
}
