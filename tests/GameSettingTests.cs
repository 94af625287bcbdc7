/*
 * Loads the GameSetting scene and checks that its one piece moves only to squares its move table
 * allows, both from mouse clicks and from direct MoveToObj calls. Each move gets 1.2 seconds of
 * frames to finish.
 */
using UnityEngine;
using Xunit;

public class GameSettingTests
{
    static Vector2Int At(Piece piece) => piece.GetIndexByTransform(piece.gameObject);

    [Fact]
    public void PieceMovesToAClickedSquareOnlyWithinItsMoveTable()
    {
        Game.Start();
        Engine.LoadScene("GameSetting");
        Game.Frame();
        Game.Frame();
        var piece = Game.Find<Piece>("Piece");
        Assert.Equal(new Vector2Int(3, 1), At(piece));

        Game.Do("mouse 5 5");
        Game.Wait(1.2f);
        Assert.Equal(new Vector2Int(3, 1), At(piece));
        Game.Do("mouse 3 2");
        Game.Wait(1.2f);
        Assert.Equal(new Vector3(3, 1, 2), piece.transform.position);

        // Square_3_4 lies outside the table, so the piece stays at (3, 2).
        piece.MoveToObj(GameObject.Find("Square_3_4"));
        Game.Wait(1.2f);
        Assert.Equal(new Vector2Int(3, 2), At(piece));
        piece.MoveToObj(GameObject.Find("Square_4_2"));
        Game.Wait(1.2f);
        Assert.Equal(new Vector2Int(4, 2), At(piece));
    }
}
