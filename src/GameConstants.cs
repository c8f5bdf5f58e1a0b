/// <summary>
/// Holds the game scene name and the game's name as string constants.
/// </summary>
public class GameConstants 
{
	public const string GAMESCENENAME = "04_Game";
	
	public const string GAME_NAME = "spellingbee";
}
