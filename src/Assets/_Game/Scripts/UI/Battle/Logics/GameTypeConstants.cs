/*
 * Phase enums whose underlying values rise from 0 in declared order.
 */
using UnityEngine;

public enum TurnPhase {
	start,
	summon,
	attack,
	end,

}

public enum GamePhase {
	preparation,
	playing,
	result
}
