/*
 * Serializable effect entry holding one Type value and one Trigger value, each from its nested
 * enum.
 */
using System;
using UnityEngine;

namespace GameData {
	[System.Serializable]
	public struct EffectData {
		public enum Trigger {
			WhenSummoned,
			WhenAttacking,
			WhenMoving,
			WhenDestroyed,
			others
		}
		public enum Type {
			StatusChange,
			MagicActivation
		}

		public Type type;
		public Trigger trigger;
	}

}
