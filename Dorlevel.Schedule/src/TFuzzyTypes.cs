/*
 * Function shapes, and the seven criteria a fuzzy rating can be computed for.
 */
namespace Dorlevel.Schedule

{
	public enum TFuzzyFunctionType { fftLessThan, fftGreaterThan }

	public enum TFuzzyValueFor
	{
		fvfLessThanProdResource,
		fvfGreaterThanMachine,
		fvfLessThanSetupTime,
		fvfLessThanTardiness,
		fvfGreaterThanTardiness,
		fvfLessThanForRemainingHours,
		fvfLessThanForAvailableTime
	}
}
