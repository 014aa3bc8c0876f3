/*
 * Keeps a static list of the animal kinds the park offers. Adding skips a kind that is already
 * listed, so each kind appears at most once, and removing an absent kind does nothing.
 */
using System.Collections.Generic;

/// <summary>
/// The animals available in the park.
/// </summary>
public static class ParkManager
{
	private static List<AnimalType>	availableAnimals = new List<AnimalType>();
	
	public static bool IsAnimalAvailable(AnimalType _type)
	{
		return availableAnimals.Contains(_type);
	}
	
	public static void AddAvailableAnimalType(AnimalType _type)
	{
		if (!availableAnimals.Contains(_type))
			availableAnimals.Add(_type);
	}
	
	public static void RemoveAvailableAnimalType(AnimalType _type)
	{
		availableAnimals.Remove(_type);
	}
}
