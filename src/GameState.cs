/// <summary>
/// Game phases; QuestController picks Day, Night or HouseNight music from them.
/// </summary>
public enum GameState
{
    Menu,
    Day,
    Night,
    HouseNight
}
