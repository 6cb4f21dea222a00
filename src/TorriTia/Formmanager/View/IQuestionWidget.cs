namespace TorriTia.Formmanager.View
{
	/// <summary>
	/// A view of one question, which a caption keeps while it is registered with the element.
	/// </summary>
	public interface IQuestionWidget
	{
	}
}
