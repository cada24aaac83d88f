using System;
using System.Collections.Generic;

/// <summary>
/// Popup listing the blessings unlocked by an evolution.
/// </summary>
public class AllBlessingsPopup : ModalWindow
{
	public static AllBlessingsPopup Spawn(List<BlessingData> blessings)
	{
		throw new NotImplementedException("inventory");
	}
}
