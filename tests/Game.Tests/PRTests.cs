using Xunit;

// PR's tables: the server's brand, grade, stone and item names and the numbers the code indexes by.
public class PRTests
{
	[Fact]
	public void BrandsGradesAndStonesMapBothWays()
	{
		Assert.Equal(1, (int)PR.GetBrand("COOL"));
		Assert.Equal(7, (int)PR.GetBrand("star"));
		Assert.Equal("LOVELY", PR.GetBrand(PR.Brand.LOVELY));
		Assert.Equal(PR.Grade.PRETTYRARE2, PR.GetGrade(7));

		Assert.Equal(PR.Stone.POP_MEDIUM, PR.GetStone("POP", "MEDIUM"));
		Pair<string, string> name = PR.GetStone(PR.Stone.FEMININ_LARGE);
		Assert.Equal("FEMININ", name.First);
		Assert.Equal("LARGE", name.Second);

		Assert.Equal(PR.Item.Coin_Boost_2, PR.GetItem(PR.GetItem(PR.Item.Coin_Boost_2)));
		Assert.Equal("1.5", PR.GetItemMagnification("UserExp_Boost_1"));

		// Cards and pets fit together only when their characters are equal (PRDeck.IsCardEquipable).
		Assert.True(new PR.Character(3) == new PR.Character(3));
		Assert.True(new PR.Character(3) != new PR.Character(4));
	}
}
