namespace TorriTia.Core.Model.Data
{
	/// <summary>
	/// One answer held by a node of the instance tree.
	/// </summary>
	public interface IAnswerData
	{
		object Value { get; set; }

		IAnswerData Clone();

		object UnPack();

		string GetDisplayText();

		UncastData Uncast();

		IAnswerData Cast(UncastData data);
	}
}
