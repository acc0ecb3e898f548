/*
 * Sets the item's name to its GameObject name without any "(Clone)" suffix and loads the sprite of
 * that name from Resources/InventorySprites. It does this on Awake, OnEnable and editor
 * validation, so a renamed object stays matched to its saved records.
 */
using UnityEngine;

public class InventoryItem : MonoBehaviour
{
    public string _name;
    public Sprite _sprite;

    private void Awake()
    {
        _name = this.gameObject.name.Replace("(Clone)", "");
        _sprite = Resources.Load<Sprite>("InventorySprites/" + _name);
    }

    private void OnValidate()
    {
        _name = this.gameObject.name.Replace("(Clone)", "");
        _sprite = Resources.Load<Sprite>("InventorySprites/" + _name);
    }

    private void OnEnable()
    {
        _name = this.gameObject.name.Replace("(Clone)", "");
        _sprite = Resources.Load<Sprite>("InventorySprites/" + _name);
    }

    void Update()
    {

    }
}
