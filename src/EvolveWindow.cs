/// <summary>
/// The evolve screen of the scene (evolve and reset-stage choices).
/// </summary>
public class EvolveWindow : ModalWindow
{
	public void OnBackButton()
	{
		gameObject.SetActive(false);
	}
}
