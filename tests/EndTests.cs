/*
 * Checks the game's closing features through the scene: speaking quotes and showing them, choosing
 * unspoken quotes first, the end-game sequence around the brazier, and the water sound following
 * the player. Each test builds the scene again and drives it with action strings. It then asserts
 * on the game's static instances and on the lines the GUI drew in the last frame.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EndTests
{
	/// <summary>
	/// Counts the quotes marked as spoken, so that each speech can be checked to mark exactly one
	/// more.
	/// </summary>
	static int Spoken { get { return C_QuoteSpeaker.m_Instance.m_Spoken.Count(spoken => spoken); } }

	[Fact]
	public void KeyCSpeaksANewQuoteThatTheQuoteManagerShows()
	{
		Scene.Build();
		Scene.Do("frames:1");

		for (int press = 1; press <= 5; press++)
		{
			Scene.Do("c");
			Assert.Equal(press, Spoken);
			Assert.Contains("label: " + C_QuoteManager.m_Instance.m_Quote, GUI.m_Drawn);
		}
	}

	[Fact]
	public void ASpokenQuoteIsPickedAgainOnlyOnceTheTriesRunOut()
	{
		Scene.Build();
		Scene.Do("frames:1");
		bool[] spoken = C_QuoteSpeaker.m_Instance.m_Spoken;
		// Marks the first half as spoken, so each of the five speeches must still find an unspoken
		// quote: with 20 quotes the count goes from 11 to 15.
		for (int i = 0; i < spoken.Length / 2; i++)
		{
			spoken[i] = true;
		}

		for (int speak = 1; speak <= 5; speak++)
		{
			C_QuoteSpeaker.m_Instance.Speak();
			Assert.Equal(spoken.Length / 2 + speak, Spoken);
		}

		for (int i = 0; i < spoken.Length; i++)
		{
			spoken[i] = true;
		}
		// With every quote spoken and the quote cleared, Speak must still set one, so a spoken
		// quote has to be chosen again.
		C_QuoteManager.m_Instance.m_Quote = null;
		C_QuoteSpeaker.m_Instance.Speak();
		Assert.NotNull(C_QuoteManager.m_Instance.m_Quote);
	}

	[Fact]
	public void TheEndGameSinksTheChunksLightsTheBrazierAndReturnsToTheMenuThere()
	{
		Scene.Build();
		Scene.Do("frames:2");
		Application.LoadLevel(1);
		GameObject pBrazier = GameObject.Find("Brazier");
		Assert.False(pBrazier.GetComponent<C_StartBrazier>().m_pParticles.active);

		Scene.Do("endgame");
		Scene.Do("frames:9");
		Assert.All(C_RuinsChunkManager.m_Instance.GetComponentsInChildren<C_RuinsChunk>(), chunk => Assert.Equal(-1, chunk.transform.position.y, 4));
		Assert.True(pBrazier.GetComponent<C_StartBrazier>().m_pParticles.active);
		Assert.Equal(new[] { "thunder" }, pBrazier.audio.m_Played.Select(clip => clip.name));

		// At the middle of the map, just above height 7 keeps level 1, and just below it loads
		// level 0.
		Scene.Do("player:64,7.1,64");
		Assert.Equal(1, Application.loadedLevel);
		Scene.Do("player:64,6.9,64");
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void TheWaterSoundStaysUnderThePlayer()
	{
		Scene.Build();
		Scene.Do("frames:1");
		Scene.Do("player:10,20,30");

		Assert.Equal(new Vector3(10, 0, 30), C_WaterSound.m_Instance.transform.position);
	}
}
