/*
 * Drives Stage's highlight methods directly and counts a cell as lit when its first child is
 * active.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BuildTests
{
    static bool Lit(int x, int y) => GameObject.Find($"Cell_{x}_{y}").transform.GetChild(0).gameObject.activeSelf;

    [Fact]
    public void StageLightsWhatStageManagerAsksFor()
    {
        Battle.Enter();
        var stage = GameObject.FindWithTag("Stage").GetComponent<Stage>();
        var table = Enumerable.Range(0, 8).Select(x => new bool[8]).ToArray();
        // table[x][y] stands for Cell_x_y, as Lit reads it, so only these two of the 64 cells
        // should light.
        table[2][3] = table[5][0] = true;

        stage.OnIndicateArea(table);
        Assert.Equal(2, Enumerable.Range(0, 64).Count(i => Lit(i / 8, i % 8)));
        Assert.True(Lit(2, 3) && Lit(5, 0));

        stage.OnIndicateSpot(new Vector2Int(7, 7));
        Assert.True(Lit(7, 7));

        stage.OnHideArea();
        Assert.Equal(0, Enumerable.Range(0, 64).Count(i => Lit(i / 8, i % 8)));
        Assert.Equal(new Vector2(4, 6), stage.getIndex(GameObject.Find("Cell_4_6")));
    }
}
