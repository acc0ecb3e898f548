using UnityEngine;
using UnityEngine.EventSystems;

public class HideUIPanel : MonoBehaviour, IPointerClickHandler
{
    // Start is called before the first frame update
    void Start()
    {
        
    }
    
    public void OnPointerClick(PointerEventData eventData)
    {
        gameObject.SetActive(false);
    }


}
