/*
 * Pairs two integers, tile and back, in one value type.
 */
using UnityEngine;

public struct TileSet {
	public int tile, back;
	public TileSet(int t, int b) {
		tile = t;
		back = b;
	}
}
