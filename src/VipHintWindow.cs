using System;

/// <summary>
/// Tells what a VIP level gives.
/// </summary>
public class VipHintWindow : ModalWindow
{
	public void ShowForVipLevel(int vipLevel)
	{
		throw new NotImplementedException("store");
	}
}
