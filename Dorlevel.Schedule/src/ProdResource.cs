/*
 * Pairs a production resource's code with an empty list of operation, resource and machine entries
 * for callers to fill. Lifetime stays zero until a caller sets it.
 */
using ScheduleDataModel;

using System.Collections.Generic;



namespace Dorlevel.Schedule

{
	public class ProdResource
	{
		private IProductionResourceInfo fProdResourceInfo;
		public string ProdResourceCode;
		public double Lifetime;
		public List<BaseOperationProdResourceMachineInfo> OperationProdResourceMachineInfos;
		public ProdResource(IProductionResourceInfo pProdResourceInfo)
		{
			fProdResourceInfo = pProdResourceInfo;
			ProdResourceCode = pProdResourceInfo.Code;
			OperationProdResourceMachineInfos = new List<BaseOperationProdResourceMachineInfo>();
		}
	}

}
