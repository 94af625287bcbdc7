/*
 * Static lookup tables for each character's effects, keyed by charaID (0 to 29) and effect slot
 * index (0 or 1). GetEffectTriggerString, GetEffectContent and GetEffectSentence are parallel
 * tables: the same (charaID, index) key gives the trigger phrase, the (content, target, amount)
 * tuple that EffectContent's constructor accepts, and the display text. GetEffectTrigger turns a
 * trigger phrase into an EffectTrigger delegate built from the private helpers. The phrase's
 * prefix picks whose action counts and its suffix picks which action. An unknown charaID or index
 * falls back to empty strings and zero amounts, and an unrecognized phrase yields null.
 */
using UnityEngine;

public static class EffectDictionary
{
    /// <summary>
    /// Returns the trigger phrase for slot index of character charaID. Each non-empty phrase is a
    /// subject prefix (この駒, 味方駒 or 相手駒) joined by の to a timing suffix (召喚時, 移動時, 攻撃時 or 破壊時),
    /// which is the exact shape GetEffectTrigger parses. For example, この駒の移動時 selects the
    /// this-piece check and the on-move check. An empty phrase marks a slot with no effect and
    /// makes GetEffectTrigger return null.
    /// </summary>
    public static string GetEffectTriggerString(int charaID, int index)
    {
        switch (charaID)
        {
            case 0://クロウチ
                // Only slots 0 and 1 are defined; every other index, including negatives, falls to
                // default and returns an empty phrase.
                switch (index)
                {
                    // charaID 0 has empty phrases in both slots, so GetEffectTrigger produces no
                    // trigger for it.
                    case 0:
                        return "";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            // Slot 0 is tied to this piece being summoned; slot 1 is empty, so the character has a
            // single triggered effect.
            case 1://賢者の扉
                switch (index)
                {
                    case 0:
                        return "この駒の召喚時";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            case 2://泉の壺
                switch (index)
                {
                    case 0:
                        return "この駒の召喚時";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            case 3://相手駒の破壊時
                switch (index)
                {
                    case 0:
                        return "相手駒の破壊時";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            case 4://相手駒の破壊時
                switch (index)
                {
                    case 0:
                        return "相手駒の破壊時";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            // Two independent triggers: slot 0 uses an opposing piece's destruction and slot 1
            // this piece's movement, each paired with the same slot in GetEffectContent.
            case 5://相手駒の破壊時（回復）
                switch (index)
                {
                    case 0:
                        return "相手駒の破壊時";
                    case 1:
                        return "この駒の移動時";
                    default:
                        return "";
                }
            case 6://相手駒の破壊時（パワーアップ）
                switch (index)
                {
                    case 0:
                        return "相手駒の破壊時";
                    case 1:
                        return "この駒の移動時";
                    default:
                        return "";
                }
            // Slot 1 uses the 味方駒 prefix, so any piece on this piece's side that moves satisfies
            // the subject check, this piece included.
            case 7:
                switch (index)
                {
                    case 0:
                        return "相手駒の破壊時";
                    case 1:
                        return "味方駒の移動時";
                    default:
                        return "";
                }
            // Every slot is empty here, so GetEffectTrigger yields null for both indices of this
            // character.
            case 8://未実装
                switch (index)
                {
                    case 0:
                        return "";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            // Both slots use the この駒 prefix, with summon and destruction timings, so only this
            // piece's own actions pass their subject check.
            case 9://魔道具
                switch (index)
                {
                    case 0:
                        return "この駒の召喚時";
                    case 1:
                        return "この駒の破壊時";
                    default:
                        return "";
                }
            case 10://懇隊の甲冑少尉
                switch (index)
                {
                    case 0:
                        return "相手駒の破壊時";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            // Uses the opposing side's summons; EffectTrigger_EnPiece passes only when the acting
            // piece's isMyPiece differs from this piece's.
            case 11://討魔兵
                switch (index)
                {
                    case 0:
                        return "相手駒の召喚時";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            case 12://魔統兵
                switch (index)
                {
                    case 0:
                        return "相手駒の破壊時";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            // Slots for this charaID are empty in all three tables.
            case 13://未実装
                switch (index)
                {
                    case 0:
                        return "";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            case 14://未実装
                switch (index)
                {
                    case 0:
                        return "";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            case 15://せそり鏡
                switch (index)
                {
                    case 0:
                        return "この駒の召喚時";
                    case 1:
                        return "この駒の破壊時";
                    default:
                        return "";
                }
            case 16://異世界召喚術
                switch (index)
                {
                    case 0:
                        return "この駒の攻撃時";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            // この駒の破壊時 ties the slot to this piece's own destruction, with the subject check
            // matching both pieceID and side.
            case 17://マジックバッグ
                switch (index)
                {
                    case 0:
                        return "この駒の破壊時";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            case 18://空壺
                switch (index)
                {
                    case 0:
                        return "この駒の破壊時";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            case 19://呪いの扉
                switch (index)
                {
                    case 0:
                        return "相手駒の攻撃時";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            // 味方駒の破壊時 covers destruction of any piece on the same side, which by
            // EffectTrigger_MyPiece's comparison also includes this piece itself.
            case 20://自爆兵
                switch (index)
                {
                    case 0:
                        return "味方駒の破壊時";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            // Slot 0 watches opposing attacks and slot 1 this piece's own attacks, so the subject
            // checks for the two slots cannot both pass for the same attacker.
            case 21://武装バリア
                switch (index)
                {
                    case 0:
                        return "相手駒の攻撃時";
                    case 1:
                        return "この駒の攻撃時";
                    default:
                        return "";
                }
            case 22://大号令
                switch (index)
                {
                    case 0:
                        return "味方駒の攻撃時";
                    case 1:
                        return "この駒の攻撃時";
                    default:
                        return "";
                }
            case 23://ゴーレムの心
                switch (index)
                {
                    case 0:
                        return "相手駒の攻撃時";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            // Uses opposing movement; the paired content entry targets 起点駒, which the sentence
            // calls the moved piece.
            case 24://士衛兵
                switch (index)
                {
                    case 0:
                        return "相手駒の移動時";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            case 25://賢者の泉
                switch (index)
                {
                    case 0:
                        return "この駒の召喚時";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            case 26://教会のオルガン
                switch (index)
                {
                    case 0:
                        return "味方駒の召喚時";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            case 27://伝令兵
                switch (index)
                {
                    case 0:
                        return "味方駒の召喚時";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            case 28://ライトプリズム
                switch (index)
                {
                    case 0:
                        return "この駒の召喚時";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            // Same trigger as the previous case; the two characters differ only in
            // GetEffectContent's amount and in their sentences.
            case 29://リバースプリズム
                switch (index)
                {
                    case 0:
                        return "この駒の召喚時";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            // An unknown charaID, such as 30 or -1, returns an empty phrase for any index.
            default:
                return "";
        }
    }

    /// <summary>
    /// Returns (effect kind, target label, amount) for the same (charaID, index) key as
    /// GetEffectTriggerString. Amount is a count or stat value whose sign carries direction: for
    /// charaID 19, slot 0, ("攻撃力", "起点駒", -10) matches the sentence lowering the attacker's attack
    /// by 10, while charaID 27 gives +10. Empty slots return ("", "", 0), which EffectContent's
    /// parameterless constructor also produces apart from effectID.
    /// </summary>
    public static (string effetContent, string target, int amount) GetEffectContent(int charaID, int index)
    {
        switch (charaID)
        {
            case 0://クロウチ
                // Each inner switch mirrors the slot layout of the trigger table, so index 0 here
                // pairs with index 0 there.
                switch (index)
                {
                    case 0:
                        return ("", "", 0);
                    case 1:
                        return ("", "", 0);
                    default:
                        return ("", "", 0);
                }
            // ドロー on 自分扉 with amount 1 pairs with the sentence drawing one card from the player's
            // own door.
            case 1://賢者の扉
                switch (index)
                {
                    case 0:
                        return ("ドロー", "自分扉", 1);
                    case 1:
                        return ("", "", 0);
                    default:
                        return ("", "", 0);
                }
            case 2://泉の壺
                switch (index)
                {
                    case 0:
                        return ("器", "自分泉", 1);
                    case 1:
                        return ("", "", 0);
                    default:
                        return ("", "", 0);
                }
            // Cases 3 to 7 share the same slot 0 entry, 召喚 on 自分扉 with amount 1, and differ only
            // in slot 1.
            case 3://将兵トークンの召喚
                switch (index)
                {
                    case 0:
                        return ("召喚", "自分扉", 1);
                    case 1:
                        return ("", "", 0);
                    default:
                        return ("", "", 0);
                }
            case 4://将兵トークンの召喚
                switch (index)
                {
                    case 0:
                        return ("召喚", "自分扉", 1);
                    case 1:
                        return ("", "", 0);
                    default:
                        return ("", "", 0);
                }
            case 5://将兵トークンの召喚
                switch (index)
                {
                    case 0:
                        return ("召喚", "自分扉", 1);
                    case 1:
                        return ("回復", "この駒", 20);
                    default:
                        return ("", "", 0);
                }
            case 6://将兵トークンの召喚
                switch (index)
                {
                    case 0:
                        return ("召喚", "自分扉", 1);
                    case 1:
                        return ("攻撃力", "この駒", 10);
                    default:
                        return ("", "", 0);
                }
            // Target 起点駒 appears in entries whose sentence refers to the piece that acted, here
            // the piece that moved; cases 11, 19, 21, 22, 24, 26 and 27 use it the same way for
            // the summoned, attacking or moved piece.
            case 7://将兵トークンの召喚
                switch (index)
                {
                    case 0:
                        return ("召喚", "自分扉", 1);
                    case 1:
                        return ("回復", "起点駒", 20);
                    default:
                        return ("", "", 0);
                }
            case 8://未実装
                switch (index)
                {
                    case 0:
                        return ("", "", 0);
                    case 1:
                        return ("", "", 0);
                    default:
                        return ("", "", 0);
                }
            // Two slots on different timings: slot 0 adds 1 to 器 on 自分泉 at summon, slot 1 draws
            // one card from 自分扉 at destruction.
            case 9://魔道具
                switch (index)
                {
                    case 0:
                        return ("器", "自分泉", 1);
                    case 1:
                        return ("ドロー", "自分扉", 1);
                    default:
                        return ("", "", 0);
                }
            // 攻撃可能 also appears for case 24 with target 起点駒 and amount 0, where the sentence
            // describes making the moved piece unable to attack; the two entries differ only in
            // target and amount.
            case 10://懇隊の甲冑少尉
                switch (index)
                {
                    case 0:
                        return ("攻撃可能", "この駒", 1);
                    case 1:
                        return ("", "", 0);
                    default:
                        return ("", "", 0);
                }
            case 11://討魔兵
                switch (index)
                {
                    case 0:
                        return ("ダメージ", "起点駒", 20);
                    case 1:
                        return ("", "", 0);
                    default:
                        return ("", "", 0);
                }
            // Same entry as case 18; the two characters differ only in trigger timing: opposing
            // destruction here and this piece's destruction there.
            case 12://魔統兵
                switch (index)
                {
                    case 0:
                        return ("ダメージ", "相手泉", 30);
                    case 1:
                        return ("", "", 0);
                    default:
                        return ("", "", 0);
                }
            // Both slots are empty, consistent with the blank trigger and sentence tables for this
            // charaID.
            case 13:
                switch (index)
                {
                    case 0:
                        return ("", "", 0);
                    case 1:
                        return ("", "", 0);
                    default:
                        return ("", "", 0);
                }
            case 14:
                switch (index)
                {
                    case 0:
                        return ("", "", 0);
                    case 1:
                        return ("", "", 0);
                    default:
                        return ("", "", 0);
                }
            // Slot 1 uses amount -1 on 相手泉, the only negative 器 change in the table, matching the
            // sentence that lowers the opponent's vessel by one.
            case 15://せそり鏡
                switch (index)
                {
                    case 0:
                        return ("器", "自分泉", 1);
                    case 1:
                        return ("器", "相手泉", -1);
                    default:
                        return ("", "", 0);
                }
            case 16://異世界召喚術
                switch (index)
                {
                    case 0:
                        return ("ドロー", "自分扉", 1);
                    case 1:
                        return ("", "", 0);
                    default:
                        return ("", "", 0);
                }
            // 回復 on 自分泉 by 30, tied in the trigger table to this piece's destruction.
            case 17://マジックバッグ
                switch (index)
                {
                    case 0:
                        return ("回復", "自分泉", 30);
                    case 1:
                        return ("", "", 0);
                    default:
                        return ("", "", 0);
                }
            case 18://空壺
                switch (index)
                {
                    case 0:
                        return ("ダメージ", "相手泉", 30);
                    case 1:
                        return ("", "", 0);
                    default:
                        return ("", "", 0);
                }
            case 19://呪いの扉
                switch (index)
                {
                    case 0:
                        return ("攻撃力", "起点駒", -10);
                    case 1:
                        return ("", "", 0);
                    default:
                        return ("", "", 0);
                }
            case 20://自爆兵
                switch (index)
                {
                    case 0:
                        return ("攻撃力", "この駒", 20);
                    case 1:
                        return ("", "", 0);
                    default:
                        return ("", "", 0);
                }
            // Slot 0 damages the attacking opposing piece by 10 and slot 1 heals 自分泉 by 10, so a
            // caller must read content to tell damage from healing, since both amounts are
            // positive.
            case 21://武装バリア
                switch (index)
                {
                    case 0:
                        return ("ダメージ", "起点駒", 10);
                    case 1:
                        return ("回復", "自分泉", 10);
                    default:
                        return ("", "", 0);
                }
            // Slot 0 raises an attacking allied piece's attack by 5, and slot 1 deals 10 to 相手泉 on
            // this piece's own attack; when this piece attacks, both subject checks pass, since it
            // is also on its own side.
            case 22://大号令
                switch (index)
                {
                    case 0:
                        return ("攻撃力", "起点駒", 5);
                    case 1:
                        return ("ダメージ", "相手泉", 10);
                    default:
                        return ("", "", 0);
                }
            // Target 相手扉 with amount 2 pairs with the sentence dealing 2 damage to the opponent's
            // door.
            case 23://ゴーレムの心
                switch (index)
                {
                    case 0:
                        return ("ダメージ", "相手扉", 2);
                    case 1:
                        return ("", "", 0);
                    default:
                        return ("", "", 0);
                }
            case 24://士衛兵
                switch (index)
                {
                    case 0:
                        return ("攻撃可能", "起点駒", 0);
                    case 1:
                        return ("", "", 0);
                    default:
                        return ("", "", 0);
                }
            // Amount is 0 for 入れ替え, a position swap in the sentence table; slot 1 is empty even
            // though GetEffectSentence returns a deck-limit note for slot 1.
            case 25://賢者の泉
                switch (index)
                {
                    case 0:
                        return ("入れ替え", "自分泉", 0);
                    case 1:
                        return ("", "", 0);
                    default:
                        return ("", "", 0);
                }
            case 26://教会のオルガン
                switch (index)
                {
                    case 0:
                        return ("回復", "起点駒", 20);
                    case 1:
                        return ("", "", 0);
                    default:
                        return ("", "", 0);
                }
            // Differs from case 26 only in content and amount: 攻撃力 10 here against 回復 20 there,
            // both on 起点駒, the summoned piece.
            case 27://伝令兵
                switch (index)
                {
                    case 0:
                        return ("攻撃力", "起点駒", 10);
                    case 1:
                        return ("", "", 0);
                    default:
                        return ("", "", 0);
                }
            case 28://ライトプリズム
                switch (index)
                {
                    case 0:
                        return ("リバーシ", "自分扉", 0);
                    case 1:
                        return ("", "", 0);
                    default:
                        return ("", "", 0);
                }
            // Case 28 and this case share content リバーシ and target 自分扉 but carry amounts 0 and 1
            // respectively. Their sentences summon into own territory mirrored left-right versus
            // into the opponent's territory mirrored front-back.
            case 29://リバースプリズム
                switch (index)
                {
                    case 0:
                        return ("リバーシ", "自分扉", 1);
                    case 1:
                        return ("", "", 0);
                    default:
                        return ("", "", 0);
                }
            // An out-of-range charaID returns the empty tuple for every index.
            default:
                return ("", "", 0);
        }
    }

    /// <summary>
    /// Subject check for the この駒 prefix: the acting piece must share both pieceID and isMyPiece
    /// with this piece, so a piece with the same pieceID on the other side does not count. The
    /// prefix is re-tested here as well as in GetEffectTrigger.
    /// </summary>
    private static bool EffectTrigger_ThisPiece(string timing, PieceData actPiece, PieceData thisPiece)
    {
        return timing.StartsWith("この駒") && actPiece.pieceID == thisPiece.pieceID && actPiece.isMyPiece == thisPiece.isMyPiece;
    }
    /// <summary>
    /// Passes for any acting piece on this piece's side, whatever its pieceID, so this piece acting
    /// on its own also passes.
    /// </summary>
    private static bool EffectTrigger_MyPiece(string timing, PieceData actPiece, PieceData thisPiece)
    {
        return timing.StartsWith("味方駒") && actPiece.isMyPiece == thisPiece.isMyPiece;
    }
    /// <summary>
    /// Passes only when the acting piece sits on the other side, judged solely by isMyPiece.
    /// </summary>
    private static bool EffectTrigger_EnPiece(string timing, PieceData actPiece, PieceData thisPiece)
    {
        return timing.StartsWith("相手駒") && actPiece.isMyPiece != thisPiece.isMyPiece;
    }
    /// <summary>
    /// The timing checks ignore both pieces and look only at the phrase suffix; which piece acted
    /// is left to the subject checks.
    /// </summary>
    private static bool EffectTrigger_OnSummon(string timing, PieceData actPiece, PieceData thisPiece)
    {
        return timing.EndsWith("召喚時");
    }
    private static bool EffectTrigger_OnMove(string timing, PieceData actPiece, PieceData thisPiece)
    {
        return timing.EndsWith("移動時");
    }
    private static bool EffectTrigger_OnAttack(string timing, PieceData actPiece, PieceData thisPiece)
    {
        return timing.EndsWith("攻撃時");
    }
    private static bool EffectTrigger_OnBroken(string timing, PieceData actPiece, PieceData thisPiece)
    {
        return timing.EndsWith("破壊時");
    }

    /// <summary>
    /// Builds an EffectTrigger delegate for a phrase from GetEffectTriggerString in two steps: the
    /// prefix picks one subject check, then the suffix appends one timing check to the same
    /// delegate with +=. Example: 相手駒の攻撃時 gives EffectTrigger_EnPiece followed by
    /// EffectTrigger_OnAttack in the invocation list. timing must not be null, since StartsWith is
    /// called on it directly.
    /// </summary>
    public static EffectTrigger GetEffectTrigger(string timing)
    {
        // Assigned in every branch that continues, so the += below always has a subject check to
        // extend.
        EffectTrigger trigger;
        if (timing.StartsWith("この駒"))
        {
            trigger = EffectTrigger_ThisPiece;
        }
        else if (timing.StartsWith("味方駒"))
        {
            trigger = EffectTrigger_MyPiece;
        }
        else if(timing.StartsWith("相手駒"))
        {
            trigger = EffectTrigger_EnPiece;
        }
        else
        {
            // No recognized subject prefix, as for the empty phrase of an unused slot, so null is
            // returned before the suffix is examined.
            return null;
        }

        // The suffix is tested against the whole phrase, so a recognized prefix with an
        // unrecognized ending still ends in null below.
        if(timing.EndsWith("召喚時"))
        {
            // += combines the subject delegate and the timing delegate into one multicast
            // delegate, subject first.
            trigger += EffectTrigger_OnSummon;
        }
        else if(timing.EndsWith("移動時"))
        {
            trigger += EffectTrigger_OnMove;
        }
        else if (timing.EndsWith("攻撃時"))
        {
            trigger += EffectTrigger_OnAttack;
        }
        else if (timing.EndsWith("破壊時"))
        {
            trigger += EffectTrigger_OnBroken;
        }
        else
        {
            // The prefix matched but no timing suffix did, so the half-built delegate is
            // discarded.
            return null;
        }
        return trigger;
    }

    /// <summary>
    /// Returns the card text for the same (charaID, index) key as the other tables. Non-empty slot
    /// 0 text starts with １. and slot 1 with ２., followed by the trigger phrase in 【】 and a
    /// newline, so the bracketed phrase repeats GetEffectTriggerString. For charaIDs 25 to 29, slot
    /// 1 holds a deck-count note starting with ※ instead of a second effect, while the trigger and
    /// content tables keep that slot empty.
    /// </summary>
    public static string GetEffectSentence(int charaID, int index)
    {
        switch (charaID)
        {
            case 0://クロウチ
                switch (index)
                {
                    case 0:
                        return "";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            // The text, trigger phrase and content tuple for this case all describe the same
            // single draw on summon.
            case 1://賢者の扉
                switch (index)
                {
                    case 0:
                        return "１.【この駒の召喚時】\n自分の扉から1枚ドローする。";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            case 2://泉の壺
                switch (index)
                {
                    case 0:
                        return "１.【この駒の召喚時】\n自分の泉の器を＋1する。";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            // Cases 3 to 7 share identical slot 0 text, matching their identical slot 0 content
            // tuples.
            case 3://相手駒の破壊時
                switch (index)
                {
                    case 0:
                        return "１.【相手駒の破壊時】\n自分の扉の前後どちらかのマスに、将兵トークンを召喚する。";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            case 4://相手駒の破壊時
                switch (index)
                {
                    case 0:
                        return "１.【相手駒の破壊時】\n自分の扉の前後どちらかのマスに、将兵トークンを召喚する。";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            case 5://相手駒の破壊時（回復）
                switch (index)
                {
                    case 0:
                        return "１.【相手駒の破壊時】\n自分の扉の前後どちらかのマスに、将兵トークンを召喚する。";
                    case 1:
                        return "２.【この駒の移動時】\nこの駒のHPを20回復する。";
                    default:
                        return "";
                }
            case 6://相手駒の破壊時（パワーアップ）
                switch (index)
                {
                    case 0:
                        return "１.【相手駒の破壊時】\n自分の扉の前後どちらかのマスに、将兵トークンを召喚する。";
                    case 1:
                        return "２.【この駒の移動時】\nこの駒の攻撃力を＋10する。";
                    default:
                        return "";
                }
            // Slot 1 says the moved piece is healed, which is the text counterpart of target 起点駒
            // in GetEffectContent.
            case 7:
                switch (index)
                {
                    case 0:
                        return "１.【相手駒の破壊時】\n自分の扉の前後どちらかのマスに、将兵トークンを召喚する。";
                    case 1:
                        return "２.【味方駒の移動時】\n移動した駒のHPを20回復する。";
                    default:
                        return "";
                }
            case 8://未実装
                switch (index)
                {
                    case 0:
                        return "";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            case 9://魔道具
                switch (index)
                {
                    case 0:
                        return "１.【この駒の召喚時】\n自分の泉の器を＋1する。";
                    case 1:
                        return "２.【この駒の破壊時】\n自分の扉から1枚ドローする。";
                    default:
                        return "";
                }
            case 10://懇隊の甲冑少尉
                switch (index)
                {
                    case 0:
                        return "１.【相手駒の破壊時】\nこの駒を攻撃可能にする。";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            case 11://討魔兵
                switch (index)
                {
                    case 0:
                        return "１.【相手駒の召喚時】\n召喚された駒に20ダメージを与える。";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            case 12://魔統兵
                switch (index)
                {
                    case 0:
                        return "１.【相手駒の破壊時】\n相手の泉に30ダメージを与える。";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            case 13://未実装
                switch (index)
                {
                    case 0:
                        return "";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            case 14://未実装
                switch (index)
                {
                    case 0:
                        return "";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            // Slot 1 text describes the vessel drop that GetEffectContent encodes as amount -1 on
            // 相手泉.
            case 15://せそり鏡
                switch (index)
                {
                    case 0:
                        return "１.【この駒の召喚時】\n自分の泉の器を＋1 する。";
                    case 1:
                        return "２.【この駒の破壊時】\n相手の泉の器を－1 する。";
                    default:
                        return "";
                }
            case 16://異世界召喚術
                switch (index)
                {
                    case 0:
                        return "１.【この駒の攻撃時】\n自分の扉から1枚ドローする。";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            case 17://マジックバッグ
                switch (index)
                {
                    case 0:
                        return "１.【この駒の破壊時】\n自分の泉のHPを30回復する。";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            case 18://空壺
                switch (index)
                {
                    case 0:
                        return "１.【この駒の破壊時】\n相手の泉に30ダメージ与える。";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            case 19://呪いの扉
                switch (index)
                {
                    case 0:
                        return "１.【相手駒の攻撃時】\n攻撃している駒の攻撃力を－10する。";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            case 20://自爆兵
                switch (index)
                {
                    case 0:
                        return "１.【味方駒の破壊時】\nこの駒の攻撃力を＋20する。";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            case 21://武装バリア
                switch (index)
                {
                    case 0:
                        return "１.【相手駒の攻撃時】\n攻撃している駒に10ダメージを与える。";
                    case 1:
                        return "２.【この駒の攻撃時】\n自分の泉のHPを10回復する。";
                    default:
                        return "";
                }
            case 22://大号令
                switch (index)
                {
                    case 0:
                        return "１.【味方駒の攻撃時】\n攻撃している駒の攻撃力を＋5する。";
                    case 1:
                        return "２.【この駒の攻撃時】\n相手の泉のHPに10ダメージを与える。";
                    default:
                        return "";
                }
            case 23://ゴーレムの心
                switch (index)
                {
                    case 0:
                        return "１.【相手駒の攻撃時】\n相手の扉に2ダメージを与える。";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            case 24://士衛兵
                switch (index)
                {
                    case 0:
                        return "１.【相手駒の移動時】\n移動した駒を攻撃不能にする。";
                    case 1:
                        return "";
                    default:
                        return "";
                }
            case 25://賢者の泉
                switch (index)
                {
                    case 0:
                        return "１.【この駒の召喚時】\n自分の泉の位置と、この駒の位置を入れ替える。";
                    case 1:
                        // The ※ note occupies slot 1 of the text table only;
                        // GetEffectTriggerString returns an empty phrase for this slot, so
                        // GetEffectTrigger gives null for it.
                        return "※このカードはデッキに1枚しか入れられない";
                    default:
                        return "";
                }
            case 26://教会のオルガン
                switch (index)
                {
                    case 0:
                        return "１.【味方駒の召喚時】\n召喚された駒のHPを20回復する。";
                    case 1:
                        // This note allows any number of copies, unlike case 25's limit of one.
                        return "※このカードはデッキに何枚でも入れられる";
                    default:
                        return "";
                }
            case 27://伝令兵
                switch (index)
                {
                    case 0:
                        return "１.【味方駒の召喚時】\n召喚された駒の攻撃力を＋10する。";
                    case 1:
                        return "※このカードはデッキに何枚でも入れられる";
                    default:
                        return "";
                }
            case 28://ライトプリズム
                switch (index)
                {
                    case 0:
                        // One string holds a newline after the bracketed trigger and a full-width
                        // space before the follow-up clause about healing the pieces in between.
                        return "１.【この駒の召喚時】\nこの駒と左右対称になるように「ライトリバーシ」を自分陣地に召喚する。　召喚成功時、間にある駒すべてのHPを30回復する。";
                    case 1:
                        return "※このカードはデッキに何枚でも入れられる";
                    default:
                        return "";
                }
            case 29://リバースプリズム
                switch (index)
                {
                    case 0:
                        // Counterpart of the previous case: opponent's territory, front-back
                        // mirroring, and 30 damage instead of 30 healing.
                        return "１.【この駒の召喚時】\nこの駒と前後対称になるように「ダークリバーシ」を相手陣地に召喚する。　召喚成功時、間にある駒すべてに30ダメージを与える。";
                    case 1:
                        return "※このカードはデッキに何枚でも入れられる";
                    default:
                        return "";
                }
            // An unknown charaID yields empty text for every index.
            default:
                return "";
        }
    }
}
