namespace TorriTia.Core.Data
{
	/// <summary>
	/// Points at binary answer data held outside the instance, such as a captured file.
	/// </summary>
	public interface IDataPointer
	{
		string GetDisplayText();

		byte[] GetData();

		bool DeleteData();
	}
}
