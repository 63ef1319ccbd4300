/// <summary>
/// Singleton of fixed settings; GetSceneNameOf returns the enum member's name, so
/// ScenesType.Location01 maps to scene Location01.
/// </summary>
public class LocalGameData : Singleton<LocalGameData>
{
    public enum ScenesType
    {
        Menu, Game, Location00, Location01
    }

    public enum MobileControlType
    {
        Touch, Tilt, Wheel
    }

    public LoadingIndicatorBar loadingBar;
    public int timeForRace = 60;
    public int reward = 100;

    public string GetSceneNameOf(ScenesType type)
    {
        return type.ToString();
    }
}
