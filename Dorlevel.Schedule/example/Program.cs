/*
 * Builds small in-memory versions of the data model's interfaces, hands them to the scheduler's
 * classes and prints what those classes report. Machine and Resource fail on purpose when they
 * have no calendar or too little capacity. Report shows how a constructor then surfaces that
 * failure as a BaseAlgorithmException. The run ends by rating two numbers against two fuzzy bands
 * with one TFuzzyValueList.
 */
using ScheduleDataModel;

using System;
using System.Collections.Generic;



namespace Dorlevel.Schedule.Example

{
	/// <summary>
	/// Plays the scheduling program: its data model in a few lines, then the scheduler's classes.
	/// </summary>
	public class AvailableTimeList : IAvailableTimeList
	{
		/// <summary>
		/// ToString gives this name, and the name is all the example prints for an availability
		/// list.
		/// </summary>
		public string Name;
		public AvailableTimeList(string pName) { Name = pName; }
		public override string ToString() { return Name; }
	}

	public class Machine : IMachine, IMachineInfo
	{
		private IAvailableTimeList fAvailableTimes;
		public Machine(string pCode, TMachineType pType, int pProcessorCount, IAvailableTimeList pAvailableTimes)
		{
			Code = pCode;
			Type = pType;
			ProcessorCount = pProcessorCount;
			fAvailableTimes = pAvailableTimes;
		}
		public string Code { get; }
		public TMachineType Type { get; }
		public int ProcessorCount { get; }
		public IMachineInfo MachineInfo { get { return this; } }
		/// <summary>
		/// A machine built with a null calendar throws here, so the DRILL in Main fails as soon as
		/// its BaseMachineClass is made.
		/// </summary>
		public IAvailableTimeList AvailableTimes { get { return fAvailableTimes ?? throw new InvalidOperationException("no calendar"); } }
	}

	public class Resource : IProdResource, IProductionResourceInfo
	{
		public double Capacity;
		public Resource(string pCode, string pName, double pCapacity) { Code = pCode; Name = pName; Capacity = pCapacity; }
		public string Code { get; }
		public string Name { get; }
		public IProductionResourceInfo ProductionResourceInfo { get { return this; } }
		public IAvailableTimeList AvailableTimesForQuantity(double pQuantity)
		{
			// Asking for more than Capacity fails: the mould of capacity 3 is asked for 2 and
			// passes, while the small mould of capacity 1 is asked for 2 and throws.
			if (pQuantity > Capacity)
				throw new InvalidOperationException("only " + Capacity + " available");
			// The printed list names the code and the quantity asked, for example M1 for 2.
			return new AvailableTimeList(Code + " for " + pQuantity);
		}
	}

	public class Program
	{
		public static void Main()
		{
			AvailableTimeList shifts = new AvailableTimeList("press shifts");
			BaseMachineClass press = new BaseMachineClass(new Machine("PRESS", TMachineType.mtMultipleProcessor, 4, shifts), 1);
			// The lathe declares 4 processors but is single-processor, so the tests expect it to
			// report 1 in use, while the press reports its 4.
			BaseMachineClass lathe = new BaseMachineClass(new Machine("LATHE", TMachineType.mtSingleProcessor, 4, shifts), 2);
			Console.WriteLine("PRESS processors: " + press.GetUsingProcessorCount() + ", times: " + press.AvailableTimeList);
			Console.WriteLine("LATHE processors: " + lathe.GetUsingProcessorCount());
			// Without a machine the tests expect a null availability list, not an exception.
			Console.WriteLine("No machine, times null: " + (new BaseMachineClass(null, 3).AvailableTimeList == null));
			Report(() => new BaseMachineClass(new Machine("DRILL", TMachineType.mtSingleProcessor, 1, null), 1));

			// The second argument is the quantity asked of the resource, here 2 of a capacity of
			// 3.
			ProdResourceClass mould = new ProdResourceClass(new Resource("M1", "Mould", 3), 2, 0.5, 1, 1);
			Console.WriteLine("Resource " + mould.ProdResourceCode + ", times: " + mould.AvailableTimeList);
			Report(() => new ProdResourceClass(new Resource("M2", "Small mould", 1), 2, 0.5, 1, 1));

			CandidateUsageClass job = new CandidateUsageClass(null, null, "PRESS", press.GetUsingProcessorCount());
			job.Quantity = 5;
			// Remaining is Quantity less UsedQuantity: 5 − 2 gives 3 here, and once UsedQuantity
			// becomes 7 the tests expect 0, not −2.
			job.UsedQuantity = 2;
			Console.WriteLine(job.CandidateType + " on " + job.MachineCode + ": remaining " + job.RemainingQuantity);
			job.UsedQuantity = 7;
			Console.WriteLine(job.CandidateType + " over-used: remaining " + job.RemainingQuantity);
			// The casts choose between the one-argument constructors, since a bare null would
			// match more than one of them.
			Console.WriteLine(new CandidateUsageClass((IProduct)null).CandidateType + ", " + new CandidateUsageClass((ICandidateDocument)null).CandidateType);
			Console.WriteLine(new PreRequirementInfo(null).PreReqType + ", " + new PreRequirementInfo(null, null).PreReqType);
			Console.WriteLine("ProdResource " + new ProdResource(new Resource("M3", "Die", 1)).ProdResourceCode);

			// Two bands that meet at 10: the first runs from 0 to 10, the second from 10 to 20,
			// each with its own end values.
			List<FuzzyParameter> bands = new List<FuzzyParameter> { new FuzzyParameter(1, 0.2, 1, 0, 10), new FuzzyParameter(0.2, 0, 0.2, 10, 20) };
			TFuzzyValueList ratings = new TFuzzyValueList();
			// 4 falls in the first band, so, as in the tests, the less-than rating is 1 − 0.8 ×
			// 4/10 = 0.68, and only the criterion named is rated.
			ratings.Calculate(bands, TFuzzyValueFor.fvfLessThanSetupTime, 4);
			ratings.Calculate(bands, TFuzzyValueFor.fvfGreaterThanMachine, 15.5);
			Console.WriteLine("Setup time 4: " + ratings.fvLessThanForSetuptime.Value + ", machine 15.5: " + ratings.fvGreaterThanForMachine.Value);
		}

		/// <summary>
		/// Runs a constructor that is expected to fail and prints the failing method, message and
		/// inner cause; other exception types pass through, and a success prints nothing.
		/// </summary>
		private static void Report(Func<object> pCreate)
		{
			try
			{
				pCreate();
			}
			catch (BaseAlgorithmException e)
			{
				Console.WriteLine(e.MethodName + ": " + e.Message + " (" + e.InnerException.Message + ")");
			}
		}
	}
}
