/*
 * Store item component that also records an AnimalType.
 */
using UnityEngine;


public class StoreItemEx : StoreItemComponent
{
    public AnimalType animalType;
}
