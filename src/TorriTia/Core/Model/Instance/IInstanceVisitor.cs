namespace TorriTia.Core.Model.Instance
{
	public interface IInstanceVisitor
	{
		void Visit(FormInstance tree);
	}

	/// <summary>
	/// Writes an instance out, as bytes or as a payload.
	/// </summary>
	public interface IInstanceSerializingVisitor : IInstanceVisitor
	{
		byte[] SerializeInstance(FormInstance model, FormDef formDef);

		byte[] SerializeInstance(FormInstance model);

		IInstanceSerializingVisitor NewInstance();
	}
}
