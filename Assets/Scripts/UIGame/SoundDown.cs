/*
 * Plays the "snd_zzz" sound through Reg when a pointer presses this object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SoundDown : MonoBehaviour, IPointerDownHandler
{
    public void OnPointerDown(PointerEventData eventData)
    {
        Reg.PlaySound("snd_zzz");
    }
}
