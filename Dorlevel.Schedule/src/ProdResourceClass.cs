/*
 * Describes how an operation uses a production resource: the count it needs, lifetime consumption,
 * priority and set number. It also holds the resource's available times for that count, which are
 * fetched once at construction. Assigning ProdResource refreshes the cached code.
 */
using System;


using ScheduleDataModel;



namespace Dorlevel.Schedule

{
	public class ProdResourceClass
	{
		private IProdResource fProdResource;
		public int Priority;
		public int SetNo;
		public double RequiredProdResourceCount;
		public double LifetimeConsumption;
		public string ProdResourceCode;
		public IAvailableTimeList AvailableTimeList;


		public IProdResource ProdResource
		{
			get { return fProdResource; }
			set 
			{
				fProdResource = value;
				ProdResourceCode = fProdResource.ProductionResourceInfo.Code;
			}
		}

		public ProdResourceClass (IProdResource pProdResource, double pRequiredProdResourceCount, double pLifetimeConsumption, int pPriority, int pSetNo)
		{
			// Goes through the property setter so ProdResourceCode is filled at the same time.
			this.ProdResource = pProdResource;
			RequiredProdResourceCount = pRequiredProdResourceCount;
			LifetimeConsumption = pLifetimeConsumption;
			Priority = pPriority;
			SetNo = pSetNo;
			// Must come after RequiredProdResourceCount is assigned because the lookup uses that
			// count. A failed lookup is rethrown wrapped with the resource name.
			AvailableTimeList = GetAvailabletimesForQuantity();
		}

		private IAvailableTimeList GetAvailabletimesForQuantity()
		{
			try
			{
				return ProdResource.AvailableTimesForQuantity(RequiredProdResourceCount);
			}
			catch (Exception e)
			{
				throw new BaseAlgorithmException(ProdResource.ProductionResourceInfo.Name + " kaynağının uygun zaman listesinin oluşturulmasında hata", "IntersectAvailableTimeOfMachineAndProdResources", e);
			}
		}
	}

}
