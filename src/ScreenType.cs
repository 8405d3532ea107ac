/// <summary>
/// Screens the game can show, from menus to battle and roulette.
/// </summary>
public enum ScreenType
{
    MainMenu,
    NewGame,
    DailyChallenge,
    HighScores,
    Credits,
    GameLevel,
    Roulette,
    Battle,
    Shop,
    EndLevel,
    GameOver,
    TextSlide,
    Ad
}
