namespace VALSANO.Web.SmartBudget.Forms
{
	/// <summary>
	/// Summary description for StateMode.
	/// </summary>
	public enum StateMode : int
	{
		/// <summary>
		/// Values are pinned explicitly; renumbering changes what any stored int means.
		/// </summary>
		LsState = 0,
		BoState = 1
	}
}
