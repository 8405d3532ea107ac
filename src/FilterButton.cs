/*
 * When the toggle turns on, the inventory is updated with the filter's card type as an int, or
 * with -1 if filterEnabled is false. Turning the toggle off does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class FilterButton : MonoBehaviour
{
    [SerializeField] UIInventory inventory;
    [SerializeField] bool filterEnabled;
    [SerializeField] InventoryFilter filter;

    public void OnUse(bool isOn)
    {
        if (isOn)
        {
            this.inventory.UpdateInventory(filterEnabled ? (int)this.filter.cardType : -1);
        }
    }
}
