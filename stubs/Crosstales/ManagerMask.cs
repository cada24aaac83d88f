// Stand-in for Crosstales.BWF.Model.ManagerMask (the Crosstales "Bad Word Filter" asset is not available here).
namespace Crosstales.BWF.Model
{
	/// <summary>Which filter managers a call uses. The game only asks for the bad-word manager.</summary>
	public enum ManagerMask
	{
		BadWord = 1
	}
}
