namespace Dorlevel.Schedule

{
	/// <summary>
	/// Machine usage of a production resource in one operation; nothing reads its members yet.
	/// </summary>
	public class BaseOperationProdResourceMachineInfo
	{
	}
}
