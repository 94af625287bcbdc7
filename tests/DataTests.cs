/*
 * Reads character 12 from the CSV through PieceInfoReader after Game.Start, then checks its stats,
 * a stepwise move area, a unique attack area, both effect triggers and that no sprite is set.
 */
using GameData;
using Xunit;

public class DataTests
{
    [Fact]
    public void CharacterDataComesFromTheCsv()
    {
        Game.Start();
        var c = new PieceInfoReader().getCharacterData(12);

        Assert.Equal(("魔統兵", 4, 60, 40), (c.name, c.cost, c.hp, c.power));
        Assert.Equal((false, 1, 0, 0, 0, 1), (c.moveArea.isUnique, c.moveArea.forward, c.moveArea.backward, c.moveArea.side, c.moveArea.diagoFront, c.moveArea.diagoBack));
        Assert.Equal((true, 3, false, true), (c.attackArea.isUnique, c.attackArea.amount, c.attackArea.isFilled, c.attackArea.isStraight));
        Assert.Equal(EffectData.Trigger.WhenDestroyed, c.effect1.trigger);
        Assert.Equal(EffectData.Trigger.others, c.effect2.trigger);
        Assert.Null(c.sprite);
    }
}
