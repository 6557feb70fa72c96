/*
 * Restarts the game board when the room owner clicks an object whose name contains Restart; clicks
 * from other players do nothing.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RestartClick : MonoBehaviour, IPointerDownHandler
{

    public void OnPointerDown(PointerEventData eventData)
    {
        if (Input.GetKeyDown(KeyCode.Mouse0) == false) return;
        if (eventData.clickCount > 1) return;

        if (eventData.hovered.ToList().FindIndex(x => x.name.Contains("Restart")) != -1)
        {
            if (GestorDeRede.Instancia.DonoDaSala())
            {
                Debug.Log("restart");
                GameBoard.Instancia.Iniciar();
            }
        }

    }

    void Start()
    {
        // Pixels with alpha below 0.5 do not take clicks.
        transform.GetComponent<Image>().alphaHitTestMinimumThreshold = 0.5f;

    }
}
