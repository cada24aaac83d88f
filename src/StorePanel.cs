/*
 * Holds inspector references for a store panel's button, icons and labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class StorePanel : MonoBehaviour
{
    public Button infoButton;
    public RectTransform[] iconRoots;
    public Text timerLabel;
    public Text multiplier;
}
