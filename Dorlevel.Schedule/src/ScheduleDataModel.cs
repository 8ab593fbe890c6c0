/*
 * Enums and interfaces only. The scheduler reaches machines, production resources and their
 * availability through these, and the memberless interfaces let any object stand for a job,
 * operation, product or document.
 */
namespace ScheduleDataModel

{
	// The scheduling program's data model: the program implements these interfaces and hands its
	// objects to the scheduler's classes.
	public enum TMachineType { mtSingleProcessor, mtMultipleProcessor }
	public enum TCandidateType { ctJob, ctInventoryOnHand, ctDocument }
	public enum TPreReqType { prtJob, prtOperation }

	public interface IAvailableTimeList { }
	public interface IJob { }
	public interface IOperation { }
	public interface IProduct { }
	public interface ICandidateDocument { }
	public interface IPreRequirement { }

	public interface IMachineInfo
	{
		string Code { get; }
	}

	public interface IMachine
	{
		IAvailableTimeList AvailableTimes { get; }
		IMachineInfo MachineInfo { get; }
		TMachineType Type { get; }
		int ProcessorCount { get; }
	}

	public interface IProductionResourceInfo
	{
		string Code { get; }
		string Name { get; }
	}

	public interface IProdResource
	{
		IProductionResourceInfo ProductionResourceInfo { get; }
		/// <summary>
		/// Availability depends on the quantity asked; the example's resource throws when it
		/// exceeds its capacity.
		/// </summary>
		IAvailableTimeList AvailableTimesForQuantity(double pQuantity);
	}
}
