/*
 * Plain data for one store entry: icon, title, description and price strings, product id, purchase
 * flags and screen rect.
 */
using UnityEngine;


public class StoreItemInfo
{
    public Texture2D icon;
    public string locaTitle;
    public string locaDesc;
    public string locaPrice;
    public AnimalType animal;
    public string productID;
    public bool bought;
    public bool buyActive;

    public Rect rect;
    public bool validated;
}
