/*
 * Checks the scheduler's machine, resource, candidate and fuzzy-rating classes against FakeModel,
 * one object that plays every data-model interface and can be set to fail. The fuzzy tests share
 * two bands, 0 to 10 and 10 to 20. Bands builds a fresh list for each call, so no test can change
 * the bands another test uses.
 */
using Dorlevel.Schedule;
using ScheduleDataModel;
using System;
using System.Collections.Generic;
using Xunit;

namespace Tests

{
	/// <summary>
	/// The scheduling program's objects as one test double: a machine, a production resource and
	/// the availability list that both give back.
	/// </summary>
	public class FakeModel : IMachine, IMachineInfo, IProdResource, IProductionResourceInfo, IAvailableTimeList
	{
		public string Code { get; set; } = "M1";
		public string Name { get; set; } = "Mould";
		public TMachineType Type { get; set; }
		public int ProcessorCount { get; set; } = 4;
		public Exception Failure;
		public double AskedQuantity;
		public IMachineInfo MachineInfo { get { return this; } }
		public IProductionResourceInfo ProductionResourceInfo { get { return this; } }
		/// <summary>
		/// Once Failure is set, every availability call throws it; the wrapping test uses this to
		/// make the constructors fail.
		/// </summary>
		public IAvailableTimeList AvailableTimes { get { return Failure == null ? this : throw Failure; } }

		public IAvailableTimeList AvailableTimesForQuantity(double pQuantity)
		{
			// The quantity is recorded before AvailableTimes can throw, so it is kept even when
			// the call fails.
			AskedQuantity = pQuantity;
			return AvailableTimes;
		}
	}

	public class ScheduleTests
	{
		private static List<FuzzyParameter> Bands()
		{
			return new List<FuzzyParameter> { new FuzzyParameter(1, 0.2, 1, 0, 10), new FuzzyParameter(0.3, 0, 0.4, 10, 20) };
		}

		[Fact]
		public void FuzzyParameterFollowsItsLineAndGivesAlfaOnAZeroWidthBand()
		{
			FuzzyParameter band = Bands()[0];
			// The falling line runs from 1 at 0 to 0.2 at 10: 1 − 0.8 × 4/10 = 0.68; the
			// greater-than line rises instead: 0.2 + 0.8 × 4/10 = 0.52.
			Assert.Equal(0.68, band.CalculateFuzzyValue(TFuzzyFunctionType.fftLessThan, 4), 10);
			Assert.Equal(0.52, band.CalculateFuzzyValue(TFuzzyFunctionType.fftGreaterThan, 4), 10);
			FuzzyParameter flat = new FuzzyParameter(0.7, 0.2, 1, 5, 5);
			// With both ends at 5 the band has no width to divide by, and it gives its first
			// argument, 0.7, for either function type.
			Assert.Equal(0.7, flat.CalculateFuzzyValue(TFuzzyFunctionType.fftLessThan, 5));
			Assert.Equal(0.7, flat.CalculateFuzzyValue(TFuzzyFunctionType.fftGreaterThan, 5));
		}

		[Fact]
		public void CalculateRatesOnlyTheChosenCriterionWithTheInputTruncated()
		{
			foreach (TFuzzyValueFor fvf in Enum.GetValues<TFuzzyValueFor>())
			{
				TFuzzyValueList list = new TFuzzyValueList();
				// 4.9 is expected to be rated as 4, giving the same 0.68 or 0.52, and only the
				// field for the chosen criterion becomes non-zero.
				list.Calculate(Bands(), fvf, 4.9);
				TFuzzyValue rated = Assert.Single(new[] { list.fvLessThanForProdResource, list.fvGreaterThanForMachine, list.fvLessThanForSetuptime,
					list.fvLessThanForTardiness, list.fvGreaterThanForTardiness, list.fvLessThanForRemainingHours, list.fvLessThanForAvailableTime }, v => v.Value != 0);
				Assert.Equal(fvf, rated.FuzzyValueFor);
				Assert.Equal(rated.FuzzyFunctionType == TFuzzyFunctionType.fftLessThan ? 0.68 : 0.52, rated.Value, 10);
			}
		}

		[Fact]
		public void EarlierBandWinsOnASharedEdgeAndNoBandKeepsTheValue()
		{
			TFuzzyValue rating = new TFuzzyValue(TFuzzyFunctionType.fftGreaterThan, TFuzzyValueFor.fvfGreaterThanMachine);
			// 10 ends the first band and starts the second; the first band's rising line gives 1
			// there, so the earlier band wins.
			rating.CalculateFuzzyValue(Bands(), 10);
			Assert.Equal(1, rating.Value, 10);
			// 25 lies in neither band, so the earlier 1 is expected to stay.
			rating.CalculateFuzzyValue(Bands(), 25);
			Assert.Equal(1, rating.Value, 10);
		}

		[Fact]
		public void MachineGivesItsAvailableTimesAndProcessorCount()
		{
			FakeModel machine = new FakeModel { Type = TMachineType.mtMultipleProcessor };
			BaseMachineClass multiple = new BaseMachineClass(machine, 1);
			Assert.Same(machine, multiple.AvailableTimeList);
			Assert.Equal(4, multiple.GetUsingProcessorCount());
			// A single-processor machine uses 1 processor, whatever its ProcessorCount of 4 says.
			Assert.Equal(1, new BaseMachineClass(new FakeModel { Type = TMachineType.mtSingleProcessor }, 1).GetUsingProcessorCount());
			Assert.Null(new BaseMachineClass(null, 1).AvailableTimeList);
		}

		[Fact]
		public void ProdResourceIsAskedForTheRequiredCount()
		{
			FakeModel resource = new FakeModel();
			ProdResourceClass used = new ProdResourceClass(resource, 2.5, 0, 1, 1);
			Assert.Equal(2.5, resource.AskedQuantity);
			Assert.Same(resource, used.AvailableTimeList);
			Assert.Equal("M1", used.ProdResourceCode);
		}

		[Fact]
		public void AvailabilityFailuresAreWrappedWithTheMachineCodeOrResourceName()
		{
			Exception failure = new InvalidOperationException("no calendar");
			// The machine is named by its Code, and the resource below by its Name, at the start
			// of the message.
			BaseAlgorithmException e = Assert.Throws<BaseAlgorithmException>(() => new BaseMachineClass(new FakeModel { Code = "PRESS", Failure = failure }, 1));
			Assert.StartsWith("PRESS ", e.Message);
			Assert.Same(failure, e.InnerException);
			e = Assert.Throws<BaseAlgorithmException>(() => new ProdResourceClass(new FakeModel { Name = "Big mould", Failure = failure }, 2, 0, 1, 1));
			Assert.StartsWith("Big mould ", e.Message);
			Assert.Same(failure, e.InnerException);
		}

		[Fact]
		public void RemainingQuantityIsClampedAtZero()
		{
			CandidateUsageClass usage = new CandidateUsageClass(null, null, "PRESS", 4) { Quantity = 5, UsedQuantity = 2 };
			Assert.Equal(3, usage.RemainingQuantity);
			usage.UsedQuantity = 7;
			// 5 − 7 would be −2, and it is clamped to 0.
			Assert.Equal(0, usage.RemainingQuantity);
		}
	}
}
