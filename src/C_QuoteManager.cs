using UnityEngine;

/// <summary>
/// Keeps the quotes spoken and shows the newest on screen.
/// </summary>
public class C_QuoteManager : MonoBehaviour
{
	public static C_QuoteManager m_Instance { get; private set; }

	public string m_Quote;

	void Awake()
	{
		m_Instance = this;
	}

	public void AddQuote(string quote)
	{
		m_Quote = quote;
	}

	void OnGUI()
	{
		if (m_Quote != null)
		{
			GUI.Label(new Rect(20, 20, 600, 100), m_Quote);
		}
	}
}
