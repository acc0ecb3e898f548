/*
 * Raises the static OnClick event whenever a pointer click lands on this object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TapPanel : MonoBehaviour, IPointerClickHandler
{
    public static event Action OnClick; 

    public void OnPointerClick(PointerEventData eventData)
    {
        OnClick?.Invoke();
    }
}
