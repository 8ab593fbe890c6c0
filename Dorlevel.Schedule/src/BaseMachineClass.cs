/*
 * Wraps a machine with a priority and caches its available-time list once, at construction. The
 * processor count it reports is the machine's own count for multi-processor machines and one for
 * any other type.
 */
using ScheduleDataModel;

using System;




namespace Dorlevel.Schedule

{
	public class BaseMachineClass
	{
		public int Priority;
		public IMachine Machine;
		public IAvailableTimeList AvailableTimeList;

		public BaseMachineClass (IMachine pMachine, int pPriority)
		{
			Machine = pMachine;
			Priority = pPriority;
			// Runs after Machine is assigned because the lookup reads it; a null machine leaves
			// the list null.
			AvailableTimeList = GetMachineAvailabletimeForQuantity();
		}

		public virtual IAvailableTimeList GetMachineAvailabletimeForQuantity()
		{
			if (Machine != null)
			{
				try
				{
					return Machine.AvailableTimes;
				}
				catch (Exception e)
				{
					throw new BaseAlgorithmException(Machine.MachineInfo.Code + " makinesinin uygun zaman listesinin oluşturulmasında hata", "IntersectAvailableTimeOfMachineAndProdResources", e);
				}
			}
			else
				return null;
		}
		public virtual double GetUsingProcessorCount()
		{
			if (Machine.Type == TMachineType.mtMultipleProcessor)
			{
				return Machine.ProcessorCount;
			}
			else
				return 1;
		}

		
	}

}
