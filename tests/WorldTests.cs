using System.Linq;
using UnityEngine;
using Xunit;

// The scene and the game's instances are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class WorldTests
{
	[Fact]
	public void TheWorldIsGeneratedWhenTheSceneStarts()
	{
		Scene.Build();
		Scene.Do("frames:2");

		Assert.True(C_RuinsMaker.m_Instance.m_Done);
		Assert.Contains(C_RuinsMaker.m_Instance.m_HeightMapArray.Cast<float>(), height => height > -1);
		Assert.True(C_RuinsChunkManager.m_Instance.m_Done);
		Assert.Equal(16, C_RuinsChunkManager.m_Instance.transform.childCount);
	}
}
