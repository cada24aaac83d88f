using UnityEngine;

/// <summary>
/// Base of the windows that open over the scene (confirmations, chest screens, guild popups...).
/// Windows that open and close themselves register with GameplayScene.AddModalWindow and go away
/// through GameplayScene.DestroyModalWindow. It declares no Unity messages, so the subclasses'
/// own Awake/Update declarations stand alone.
/// </summary>
public class ModalWindow : MonoBehaviour
{
}
