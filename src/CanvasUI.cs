/// <summary>
/// Singleton exposing the HUD's drift, score and time counters.
/// </summary>
public class CanvasUI : Singleton<CanvasUI>
{
    public TextCounter collectCounter;
    public TextCounter scoreCounter;
    public TextCounter timeCounter;
}
