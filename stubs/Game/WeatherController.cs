// Stand-in for the game's weather (not the game): it keeps the weather it is set to.
using UnityEngine;

public enum eWeather
{
	Sunny,
	Rain,
	Snow,
	Fog,
}

public class WeatherController : MonoBehaviour
{
	public eWeather Weather = eWeather.Sunny;

	public void SetWeather( eWeather _weather ) {
		Weather = _weather;
	}
}
