/*
 * Turns numeric scheduling measures into fuzzy scores. Each measure is scored through a list of
 * range parameters. TFuzzyValueList keeps one TFuzzyValue per criterion and routes a Calculate
 * call to it. That TFuzzyValue finds the first parameter whose range holds the truncated input and
 * stores the linear score in Value, where callers read it afterwards.
 */
using System.Collections.Generic;



namespace Dorlevel.Schedule

{
	/// <summary>
	/// One piecewise segment: inclusive bounds Lower..Upper and the scores at its ends, with Alfa
	/// used when the segment has zero width.
	/// </summary>
	public class FuzzyParameter
	{
		public double Alfa;
		public double AlfaLower;
		public double AlfaUpper;
		public long Lower;
		public long Upper;

		public FuzzyParameter(double pAlfa, double pAlfaLower, double pAlfaUpper, long pLower, long pUpper)
		{
			Alfa = pAlfa;
			AlfaLower = pAlfaLower;
			AlfaUpper = pAlfaUpper;
			Lower = pLower;
			Upper = pUpper;
		}

		/// <summary>
		/// An unlisted function type returns 0.
		/// </summary>
		public double CalculateFuzzyValue(TFuzzyFunctionType FunctionType, long Value)
		{
			double Result = 0;
			switch (FunctionType)
			{
				case TFuzzyFunctionType.fftLessThan:
					// Equal bounds would divide by zero, so the fixed Alfa is returned instead.
					if (Upper != Lower)
					{
						// Falls from AlfaUpper at Lower to AlfaLower at Upper. With bounds 0..10,
						// AlfaLower 0.2, AlfaUpper 1.0 and Value 4, the fraction is 6/10 and the
						// result is 0.2 + 0.8 × 0.6 = 0.68.
						Result =  AlfaLower + ((AlfaUpper - AlfaLower)*((double)(Upper - Value)/(Upper - Lower)));
					}
					else
					{
						Result =  Alfa;
					}
					break;
				case TFuzzyFunctionType.fftGreaterThan:
					if (Upper != Lower)
					{
						// Rises from AlfaLower at Lower to AlfaUpper at Upper; the same numbers
						// with Value 4 give 0.2 + 0.8 × 0.4 = 0.52.
						Result = AlfaLower + ((AlfaUpper - AlfaLower)*((double)(Value - Lower)/(Upper - Lower)));
					}
					else
					{
						Result = Alfa;
					}
					break;
			}

			return Result;
		}
	}

	/// <summary>
	/// The score for one criterion, with its curve shape fixed at construction.
	/// </summary>
	public class TFuzzyValue
	{
		public TFuzzyFunctionType FuzzyFunctionType;
		public TFuzzyValueFor FuzzyValueFor;
		public double Value;

		public TFuzzyValue(TFuzzyFunctionType pFuzzyFunctionType, TFuzzyValueFor pFuzzyValueFor)
		{
			FuzzyFunctionType = pFuzzyFunctionType;
			FuzzyValueFor = pFuzzyValueFor;
			Value = 0;
		}

		/// <summary>
		/// Leaves Value unchanged when no parameter range holds the input, so it keeps its previous
		/// result, which is zero on a fresh instance.
		/// </summary>
		public void CalculateFuzzyValue(List<FuzzyParameter> FuzzyParams, double Input)
		{
			// Each listed criterion truncates the input toward zero, so 3.9 is looked up as 3. An
			// unlisted criterion queries with 0.
			long Query = 0;
			switch (FuzzyValueFor)
			{
				case TFuzzyValueFor.fvfLessThanProdResource:
					Query = (long)Input;
					break;
				case TFuzzyValueFor.fvfGreaterThanMachine:
					Query = (long)Input;
					break;
				case TFuzzyValueFor.fvfLessThanSetupTime:
					Query = (long)Input;
					break;
				case TFuzzyValueFor.fvfLessThanTardiness:
					Query = (long)Input;
					break;
				case TFuzzyValueFor.fvfGreaterThanTardiness:
					Query = (long)Input;
					break;
				case TFuzzyValueFor.fvfLessThanForRemainingHours:
					Query = (long)Input;
					break;
				case TFuzzyValueFor.fvfLessThanForAvailableTime:
					Query = (long)Input;
					break;
			}
			for (int I = 0; I < FuzzyParams.Count; I++)
			{
				FuzzyParameter Param = FuzzyParams[I];
				// Bounds are inclusive; when ranges overlap, the earlier parameter in the list
				// wins.
				if (Query >= Param.Lower && Query <= Param.Upper)
				{
					switch (FuzzyValueFor)
					{
						case TFuzzyValueFor.fvfLessThanProdResource:
							Value = Param.CalculateFuzzyValue(FuzzyFunctionType, Query);
							break;
						case TFuzzyValueFor.fvfGreaterThanMachine:
							Value = Param.CalculateFuzzyValue(FuzzyFunctionType, Query);
							break;
						case TFuzzyValueFor.fvfLessThanSetupTime:
							Value = Param.CalculateFuzzyValue(FuzzyFunctionType, Query);
							break;
						case TFuzzyValueFor.fvfLessThanTardiness:
							Value = Param.CalculateFuzzyValue(FuzzyFunctionType, Query);
							break;
						case TFuzzyValueFor.fvfGreaterThanTardiness:
							Value = Param.CalculateFuzzyValue(FuzzyFunctionType, Query);
							break;
						case TFuzzyValueFor.fvfLessThanForRemainingHours:
							Value = Param.CalculateFuzzyValue(FuzzyFunctionType, Query);
							break;
						case TFuzzyValueFor.fvfLessThanForAvailableTime:
							Value = Param.CalculateFuzzyValue(FuzzyFunctionType, Query);
							break;
					}
					// Stops at the first matching segment.
					break;
				}
			}
		}
	}

	/// <summary>
	/// Tardiness appears twice, once with each curve shape, so it can be scored both ways.
	/// </summary>
	public class TFuzzyValueList
	{
		public TFuzzyValue fvLessThanForProdResource;
		public TFuzzyValue fvGreaterThanForMachine;
		public TFuzzyValue fvLessThanForSetuptime;
		public TFuzzyValue fvLessThanForTardiness;
		public TFuzzyValue fvGreaterThanForTardiness;
		public TFuzzyValue fvLessThanForRemainingHours;
		public TFuzzyValue fvLessThanForAvailableTime;

		public TFuzzyValueList()
		{
			fvLessThanForProdResource = new TFuzzyValue(TFuzzyFunctionType.fftLessThan, TFuzzyValueFor.fvfLessThanProdResource);
			fvGreaterThanForMachine = new TFuzzyValue(TFuzzyFunctionType.fftGreaterThan, TFuzzyValueFor.fvfGreaterThanMachine);
			fvLessThanForSetuptime = new TFuzzyValue(TFuzzyFunctionType.fftLessThan, TFuzzyValueFor.fvfLessThanSetupTime);
			fvLessThanForTardiness = new TFuzzyValue(TFuzzyFunctionType.fftLessThan, TFuzzyValueFor.fvfLessThanTardiness);
			fvGreaterThanForTardiness = new TFuzzyValue(TFuzzyFunctionType.fftGreaterThan, TFuzzyValueFor.fvfGreaterThanTardiness);
			fvLessThanForRemainingHours = new TFuzzyValue(TFuzzyFunctionType.fftLessThan, TFuzzyValueFor.fvfLessThanForRemainingHours);
			fvLessThanForAvailableTime = new TFuzzyValue(TFuzzyFunctionType.fftLessThan, TFuzzyValueFor.fvfLessThanForAvailableTime);
		}

		/// <summary>
		/// Updates only the field for fvf; an unlisted value changes nothing.
		/// </summary>
		public void Calculate(List<FuzzyParameter> FuzzyParameters, TFuzzyValueFor fvf, double Input)
		{
			switch (fvf)
			{
				case TFuzzyValueFor.fvfLessThanProdResource:
					fvLessThanForProdResource.CalculateFuzzyValue(FuzzyParameters, Input);
					break;
				case TFuzzyValueFor.fvfGreaterThanMachine:
					fvGreaterThanForMachine.CalculateFuzzyValue(FuzzyParameters, Input);
					break;
				case TFuzzyValueFor.fvfLessThanSetupTime:
					fvLessThanForSetuptime.CalculateFuzzyValue(FuzzyParameters, Input);
					break;
				case TFuzzyValueFor.fvfLessThanTardiness:
					fvLessThanForTardiness.CalculateFuzzyValue(FuzzyParameters, Input);
					break;
				case TFuzzyValueFor.fvfGreaterThanTardiness:
					fvGreaterThanForTardiness.CalculateFuzzyValue(FuzzyParameters, Input);
					break;
				case TFuzzyValueFor.fvfLessThanForRemainingHours:
					fvLessThanForRemainingHours.CalculateFuzzyValue(FuzzyParameters, Input);
					break;
				case TFuzzyValueFor.fvfLessThanForAvailableTime:
					fvLessThanForAvailableTime.CalculateFuzzyValue(FuzzyParameters, Input);
					break;
			}
		}
	}
}
