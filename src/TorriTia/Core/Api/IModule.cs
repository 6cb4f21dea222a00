namespace TorriTia.Core.Api
{
	/// <summary>
	/// A part of the engine that registers what it provides when the program starts.
	/// </summary>
	public interface IModule
	{
		void RegisterModule();
	}
}
