/*
 * Plays Reg's button click sound when a pointer presses this object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SoundClick : MonoBehaviour, IPointerDownHandler
{
    public void OnPointerDown(PointerEventData eventData)
    {
        Reg.PlayButtonClick();
    }
}
