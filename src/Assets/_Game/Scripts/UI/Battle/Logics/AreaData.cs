/*
 * Per-direction integer reaches plus flags; CharacterData holds one for attack and one for
 * movement.
 */
using System;
using UnityEngine;

namespace GameData {

	[System.Serializable]
	public struct AreaData {
		public bool isUnique;
		public int forward;
		public int backward;
		public int side;
		public int diagoFront;
		public int diagoBack;
		public int amount;
		public bool isFilled;
		public bool isStraight;
	}

}
