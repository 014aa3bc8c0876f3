/// <summary>
/// The seasons that SeasonManager.IsSeasonActive is asked about.
/// </summary>
public enum Season
{
	christmas,
	easter
}
