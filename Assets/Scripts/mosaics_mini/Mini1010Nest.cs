/*
 * Records which block, if any, currently occupies this grid nest.
 */
using UnityEngine;
 
public class Mini1010Nest : MonoBehaviour {
	public GameObject Block;
}
