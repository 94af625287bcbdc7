/*
 * Carries one card effect from EffectDictionary.GetEffectContent (its kind, target label and
 * amount) together with the source piece, acting piece and target cell that callers attach
 * afterwards.
 */
using UnityEngine;

public class EffectContent
{
    public int effectID;
    public string content;
    public string target;
    public int amount;

    //発動主アイコンのデータを保持
    public PieceData sourcePiece;

    //行動アイコンのデータを保持
    public PieceData actPiece;

    //効果対象のマス情報を保持
    public Vector2Int targetCellPos;

    /// <summary>
    /// Starts with empty text, zero amount and fresh PieceData objects.
    /// </summary>
    public EffectContent()
    {
        effectID = 0;
        content = "";
        target = "";
        amount = 0;
        sourcePiece = new PieceData();
        actPiece = new PieceData();
        targetCellPos = new Vector2Int();
    }

    /// <summary>
    /// Accepts the tuple GetEffectContent returns; for charaID 5, index 1 that gives content 回復,
    /// target この駒, amount 20.
    /// </summary>
    public EffectContent(int effectID, (string effetContent, string target, int amount) tuple)
    {
        this.effectID = effectID;
        content = tuple.effetContent;
        target = tuple.target;
        amount = tuple.amount;

        sourcePiece = new PieceData();
        actPiece = new PieceData();
        targetCellPos = new Vector2Int();
    }

    public void SetSourcePiece(PieceData piece) { sourcePiece = piece; }

    public void SetActPiece(PieceData piece) { actPiece = piece; }
}
