/// <summary>
/// Contract for popups that set themselves up when opened.
/// </summary>
public interface IAbstractPopup
{
    void Open();
}
