/*
 * Records one candidate source of quantity: a job operation on a machine, a product's on-hand
 * inventory, or a document. It tracks how much of that quantity has been consumed. Each
 * constructor fixes the candidate type and starts with nothing used, while Quantity is left for
 * callers to set.
 */
using System;


using ScheduleDataModel;

using Dorlevel.Schedule;



namespace Dorlevel.Schedule

{
	public class CandidateUsageClass
	{
		public IJob CandidateJob;
		public IOperation CandidateJobOperation;
		public IProduct UsedProduct;
		public DateTime StartDate;
		public DateTime EndDate;
		public double Quantity;
		public double UsedQuantity;
		public TCandidateType CandidateType;
		public bool ReservedInventoryUsage;
		public bool Used;
		public double UsingProcessorCount;
		public ICandidateDocument CandidateDocument;

		public double RemainingQuantity
		{
			// Clamped at zero, so overuse such as UsedQuantity 12 against Quantity 10 reports 0
			// rather than -2.
			get { return Math.Max(Quantity - UsedQuantity, 0); }
		}
		public string MachineCode
		{
			get;set;
		}
		public CandidateUsageClass(IJob pCandidateJob, IOperation pCandidateJobOperation, string pMachineCode, double pUsingProcessorCount)
		{
			CandidateJobOperation = pCandidateJobOperation;
			CandidateJob = pCandidateJob;
			CandidateType = TCandidateType.ctJob;
			ReservedInventoryUsage = false;
			Used = false;
			UsedQuantity = 0;
			MachineCode = pMachineCode;
			UsingProcessorCount = pUsingProcessorCount;
		}

		/// <summary>
		/// Inventory and document candidates have no machine code and count as a single processor.
		/// </summary>
		public CandidateUsageClass(IProduct pUsedProduct)
		{
			UsedProduct = pUsedProduct;
			CandidateType = TCandidateType.ctInventoryOnHand;
			Used = false;
			UsedQuantity = 0;
			MachineCode = "";
			UsingProcessorCount = 1;
		}

		public CandidateUsageClass(ICandidateDocument pCandidateDocument)
		{
			CandidateDocument = pCandidateDocument;
			CandidateType = TCandidateType.ctDocument;
			Used = false;
			UsedQuantity = 0;
			MachineCode = "";
			UsingProcessorCount = 1;
		}
	}
}
