/// <summary>
/// The shop's buy-mango popup. Buying is billing, which the game never calls.
/// </summary>
public class MangoPopup : Popup
{
}
