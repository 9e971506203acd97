/*
 * Component that stores an int colour field and has an empty Start.
 */
using UnityEngine;

public class ParticlesFly : MonoBehaviour {
    private int target_color;

    void Start () {
    }
}
