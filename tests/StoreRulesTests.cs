using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StoreRulesTests
{
	[Fact]
	public void CoinPaymentRefusesWhenTooFewCoinsAndTakesThemWhenEnough()
	{
		PlayerPrefs.FilePath = null;
		PlayerPrefs.SetInt("TotalBottles", 500);
		Engine.LevelBuilder = level => new GameObject("Stats").AddComponent<StatsController>();
		Engine.Load(0);

		Assert.False(StatsController.TakeBottleLikeGameCoins(1000));
		Assert.Equal(500, StatsController.Instance.TotalBottles);

		Assert.True(StatsController.TakeBottleLikeGameCoins(300));
		Assert.Equal(200, StatsController.Instance.TotalBottles);
		Assert.Equal(200, PlayerPrefs.GetInt("TotalBottles"));
	}
}
