/*
 * Battle state: PieceData keeps default stats beside current cost, HP and power; FountainData
 * tracks a fountain; EffectTrigger tests two pieces.
 */
using UnityEngine;
using GameData;

public delegate bool EffectTrigger(string timing, PieceData actPiece, PieceData thisPiece);

/// <summary>
/// As a value type it is copied on assignment, so edits to a copy leave the original unchanged.
/// </summary>
public struct PieceData {
	public GameData.CharacterData characterData;
	public int pieceID;
	
	public int charaID;
	public string name;
	public int defaultCost;
	public int defaultHP;
	public int defaultPower;
	public Vector2Int cellPos;
	public bool isMyPiece;
	public bool isMovable;
	public bool isAttackable;
	public bool isBroken;

	public int cost;
	public int HP;
	public int power;

}

public struct FountainData {
	public bool isMyFoun;
	public Vector2Int cellPos;
	public int HP;
	public int vessel;
	public int energy;
}
