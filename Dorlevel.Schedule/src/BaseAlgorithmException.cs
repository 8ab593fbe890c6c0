using System;



namespace Dorlevel.Schedule

{
	/// <summary>
	/// Failure inside a scheduling algorithm; MethodName names the step that failed.
	/// </summary>
	public class BaseAlgorithmException : Exception
	{
		public string MethodName;

		public BaseAlgorithmException(string pMessage, string pMethodName, Exception pInnerException) : base(pMessage, pInnerException)
		{
			MethodName = pMethodName;
		}
	}
}
