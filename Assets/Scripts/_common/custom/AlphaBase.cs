/*
 * Component holding a single public alpha value, starting at 1.
 */
using UnityEngine;

public class AlphaBase : MonoBehaviour
{
    public float alpha = 1f;
}
