/*
 * Picks a random quote from a fixed list when the C key is pressed or Speak is called, preferring
 * quotes not yet used, and passes it to C_QuoteManager for display. Awake publishes the instance.
 * Start sizes the spoken flags to match the list, so Speak can only run after Start because it
 * indexes m_Spoken.
 */
using UnityEngine;

public class C_QuoteSpeaker : MonoBehaviour 
{
	public static C_QuoteSpeaker m_Instance { get; private set; }
	void Awake()
	{
		m_Instance = this;
	}

	string[] m_Quotes = new string[]
	{
		"And the primordial germs of things unfold.",
		"Procreant atoms, matter, seeds of things,\nOr primal bodies, as primal to the world. ",
		"For lapsed years and infinite age must else\nHave eat all shapes of mortal stock away.",
		"By matter eternal, shackled through its parts,\nNow more, now less. A touch might be enough\nTo cause destruction.",
		"The sea, the lands, the clouds along the sky,\nVexing and whirling and seizing all",
		"We view the rock-paved highways worn by many feet.",
		"When salt seas eat under beetling crags.",
		"There's place intangible, a void and room.",
		"They yet are formed of matter mixed with void:\nIn rocks and caves the watery moisture seeps,\nAnd beady drops stand out like plenteous tears.",
		"Even from the deepest roots, through trunks and boughs;\nvoices pass the solid walls.Fly Reverberant through shut doorways of a house;\n And stiffening frost seeps inward to our bones.",
		"The void, the invisible inane. Right here",
		"These alone can hunt from thought to thought,\nand keenly wind along even onward to the secret places\nAnd drag out truth.",
		"For without void, naught can be crushed, it seems,\nNor broken, nor severed by a cut in twain.",
		"Through aeons and infinity of time. For the replenishment of wasted worlds.",
		"The first foundations of a solid frame.But powerful in old simplicity.",
		"Bide the solid, the primeval germs;\nAnd by their combinations more condensed.",
		"All objects can be tightly knit and bound.\nAnd made to show unconquerable strength.",
		"The smallest bodies would have infinites,\nSince then a half-of-half could still be halved,\nWith limitless division less and less.",
		"Possess those properties required of generative stuff-divers connections,\nwhereby things forevermore have being and go on.",
		"Their congress will destroy them quite. Or drive asunder as we see in storms\nRains, winds, and lightnings all asunder fly.",
		"Twill come to pass they'll laugh aloud, like men,\nShaken asunder by a spasm of mirth,\nOr moisten with salty tear-drops cheeks and chins.",
		string.Empty
	};

	/// <summary>
	/// Copied from the array length in Start; Speak's retry limit is based on it.
	/// </summary>
	int m_NumQuotes;
	/// <summary>
	/// One flag per quote, at the same index as m_Quotes; it is created in Start, so it is null
	/// until then.
	/// </summary>
	public bool[] m_Spoken;
	// Use this for initialization
	void Start () 
	{
		m_NumQuotes = m_Quotes.Length;
		m_Spoken = new bool[m_NumQuotes];
		for (int i = 0; i < m_NumQuotes; i++)
		{
			m_Spoken[i] = false;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(Input.GetKeyDown("c"))
		{
			Speak();
		}
	}

	public void Speak()
	{
		bool found = false;
		int quoteindex = 0;
		int counter = 0;
		// Redraws until an unspoken index turns up. Once counter passes twice the quote count, the
		// last draw is kept even if already spoken, so the loop still ends after every quote is
		// used. With 22 entries, counter must exceed 44, so there are at most 45 draws.
		while(!found)
		{
			counter++;
			// Integer Range excludes the upper bound, so every index of m_Quotes can be drawn.
			quoteindex = Random.Range(0, m_Quotes.Length);
			if(!m_Spoken[quoteindex])
			{
				found = true;
			}
			else if (counter > (m_NumQuotes*2))
			{
				found = true;
			}
		}
		C_QuoteManager.m_Instance.AddQuote(m_Quotes[quoteindex]);
		// Set after display; a repeat chosen by the fallback just sets the flag again.
		m_Spoken[quoteindex] = true;
	}
}
