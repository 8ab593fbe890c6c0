/*
 * Holds one prerequisite: either a wrapped prerequisite object marked as a job prerequisite, or an
 * operation with its job marked as an operation prerequisite. PreReqType tells which fields are
 * filled.
 */
using ScheduleDataModel;



namespace Dorlevel.Schedule

{
	public class PreRequirementInfo
	{
		public IPreRequirement PreReq;
		public IOperation Operation;
		public IJob Job;
		public TPreReqType PreReqType;

		public PreRequirementInfo(IPreRequirement pPreReq)
		{
			PreReq = pPreReq;
			PreReqType = TPreReqType.prtJob;
		}

		public PreRequirementInfo(IOperation pOperation, IJob pJob)
		{
			Operation = pOperation;
			Job = pJob;
			PreReqType = TPreReqType.prtOperation;
		}
	}
}
