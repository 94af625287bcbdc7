/*
 * Serializable character definition: base cost, HP, power, attack and move AreaData, three
 * EffectData slots and a sprite.
 */
using System;
using UnityEngine;

namespace GameData {

	[System.Serializable]
	public struct CharacterData {
		public int id;
		public string name;
		public int cost;
		public int hp;
		public int power;
		public AreaData attackArea;
		public AreaData moveArea;
		public EffectData effect1;
		public EffectData effect2;
		public EffectData effect3;
		public Sprite sprite;
	}

}
