/// <summary>
/// The animal kinds that the park and the store refer to.
/// </summary>
public enum AnimalType
{
	dog,
	cat,
	pony,
	pig,
	goat
}
