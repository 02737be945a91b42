namespace DAVLoader
{
	/// <summary>
	/// Result codes of the DocuShare client library that frmMain checks by name.
	/// </summary>
	public enum ResultCodes
	{
		Cancelled = -1
	}
}
