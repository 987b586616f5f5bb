/*
 * Reports whether the mouse is over any UI element.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIClickBlock : MonoBehaviour
{

    public bool IsPointerOverUIObject()
    {
        PointerEventData eventDataCurrentPosition =
            new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position =
            new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        // Any hit from any raycaster counts, so overlapping or invisible raycast targets also
        // block.
        return results.Count > 0;
    }
}
