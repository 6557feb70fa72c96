/*
 * Plays the click sound when the left mouse button is pressed on this UI element.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ClickSound : MonoBehaviour, IPointerDownHandler
{
    public void OnPointerDown(PointerEventData eventData)
    {
        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            SoundManager.Instancia.PlayONOFF(true);
        }
    }
}
