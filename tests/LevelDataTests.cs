/*
 * Builds LevelData straight from single block codes, with no host process, and pins how each
 * code's characters become a position, the two type numbers and the flags read by the rest of the
 * game.
 */
using UnityEngine;
using Xunit;

// The level-code rules that LevelData reads, one block code at a time.
public class LevelDataTests
{
    [Fact]
    public void PositionsAndMarks()
    {
        // A bare three-character code gives its three digits as the position, and these assertions
        // expect TypeA 1 and TypeB 0 when nothing follows.
        var shortCode = new LevelData("123");
        Assert.Equal(new Vector3(1, 2, 3), shortCode.Pos);
        Assert.Equal(1, shortCode.TypeA);
        Assert.Equal(0, shortCode.TypeB);

        Assert.Equal(new Vector3(12, 3, 4), new LevelData("12304").Pos);

        // The leading dot sets Starred and is not read as a position digit, so the position still
        // comes out as (12, 3, 4).
        var starred = new LevelData(".1230421");
        Assert.True(starred.Starred);
        Assert.Equal(new Vector3(12, 3, 4), starred.Pos);
        Assert.Equal(3, starred.TypeA);
        Assert.Equal(2, starred.TypeB);

        // A leading hash sets EmptyBlock, and the position is then read as in the bare
        // three-character case.
        var empty = new LevelData("#123");
        Assert.True(empty.EmptyBlock);
        Assert.Equal(new Vector3(1, 2, 3), empty.Pos);
    }

    [Fact]
    public void TypeBForms()
    {
        Assert.True(new LevelData("12304021").TypeBIfButton);
        Assert.False(new LevelData("12304020").TypeBIfButton);

        var units = new LevelData("123040113");
        Assert.Equal(2, units.TypeB);
        Assert.Equal(1, units.TypeBInitUnits);
        Assert.Equal(3, units.TypeBUnits);

        var translate = new LevelData("123040257");
        Assert.Equal(3, translate.TypeB);
        Assert.Equal(new Vector3(5, 3, 7), translate.TypeBPos);
        Assert.Equal(2, translate.TypeBUnits);

        var afterMove = new LevelData("1230403123");
        Assert.Equal(3, afterMove.TypeB);
        Assert.True(afterMove.TypeBAfterMove);
        Assert.Equal(new Vector3(1, 2, 3), afterMove.TypeBPos);

        Assert.Equal(new Vector3(10, 3, 11), new LevelData("123040210311").TypeBPos);
    }
}
