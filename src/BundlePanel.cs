using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Store panel of the active bundle.
/// </summary>
public class BundlePanel : MonoBehaviour
{
	public Text expirationText;

	public void UpdateBundlePanel(Bundle bundle, bool force = false)
	{
		throw new NotImplementedException("store");
	}
}
