/*
 * Drives the interaction library through its factory and instance methods and checks the Result
 * codes, log messages and exceptions that come back. Most tests create their libs in using blocks,
 * so each lib is disposed before the end of its block. The interactor and weight distribution
 * tests depend on call order: begin, change, then commit. The last test calls
 * EyeTrackerTests.UseSamples(null) before creating its lib.
 */
namespace InteractionLib.Tests
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using Tobii.InteractionLib;
  using Xunit;

  public class InteractionLibTests
  {
    /// <summary>
    /// The same 100 by 100 rectangle at the origin is used for every interactor these tests add or
    /// update.
    /// </summary>
    private static readonly Rectangle Bounds = new Rectangle { x = 0, y = 0, w = 100, h = 100 };

    [Fact]
    public void CreationLogsUpToTheChosenLevelAndRefusesAnInvalidFieldOfUse()
    {
      // Assert.Single below shows that at Info level creation logs exactly one message, which
      // names Analytical, and the display area call logs nothing at that level.
      var info = new List<(LoggingLevel, string)>();
      using (var lib = InteractionLibFactory.CreateInteractionLib(FieldOfUse.Analytical, (level, text) => info.Add((level, text)), LoggingLevel.Info))
      {
        lib.CoordinateTransformAddOrUpdateDisplayArea(1920, 1080);
      }
      var debug = new List<(LoggingLevel, string)>();
      // At Debug level, with IntPtr.Zero as an extra argument, the display area call must log a
      // Debug message that contains the width 1920.
      using (var lib = InteractionLibFactory.CreateInteractionLib(FieldOfUse.Interactive, (level, text) => debug.Add((level, text)), LoggingLevel.Debug, IntPtr.Zero))
      {
        lib.CoordinateTransformAddOrUpdateDisplayArea(1920, 1080);
      }

      Assert.Equal(LoggingLevel.Info, Assert.Single(info).Item1);
      Assert.Contains("Analytical", info[0].Item2);
      Assert.Contains(debug, message => message.Item1 == LoggingLevel.Debug && message.Item2.Contains("1920"));
      // The cast value 3 for the field of use makes creation throw IL_Exception rather than return
      // a lib, and the message names ErrorInvalidParamValue.
      var error = Assert.Throws<IL_Exception>(() => InteractionLibFactory.CreateInteractionLib((FieldOfUse)3));
      Assert.Contains(nameof(Result.ErrorInvalidParamValue), error.Message);
    }

    [Fact]
    public void CallbacksOfOneLibOutliveTheCreationOfAnother()
    {
      // Exactly two messages reach this counter, so creating and disposing a second lib neither
      // stops nor adds to the first lib's callbacks.
      var messages = 0;
      using (var lib = InteractionLibFactory.CreateInteractionLib(FieldOfUse.Interactive, (level, text) => messages++, LoggingLevel.Debug))
      {
        InteractionLibFactory.CreateInteractionLib(FieldOfUse.Interactive).Dispose();
        // Forcing collection and finalizers after the inner lib is disposed checks that the outer
        // lib's log delegate still works for the display area call that follows.
        GC.Collect();
        GC.WaitForPendingFinalizers();
        lib.CoordinateTransformAddOrUpdateDisplayArea(1920, 1080);
      }
      Assert.Equal(2, messages);
    }

    [Fact]
    public void InteractorCallsFollowTheTransactionRules()
    {
      using (var lib = InteractionLibFactory.CreateInteractionLib(FieldOfUse.Interactive))
      {
        // Outside a transaction, adding or clearing is an error while commit is only a warning; a
        // second Begin is a warning, not a reset.
        Assert.Equal(Result.ErrorNotInTransaction, lib.AddOrUpdateInteractor(1, Bounds, 0));
        Assert.Equal(Result.ErrorNotInTransaction, lib.ClearInteractors());
        Assert.Equal(Result.WarningNotInTransaction, lib.CommitInteractorUpdates());
        Assert.Equal(Result.Ok, lib.BeginInteractorUpdates());
        Assert.Equal(Result.WarningAlreadyInTransaction, lib.BeginInteractorUpdates());
        Assert.Equal(Result.Ok, lib.AddOrUpdateInteractor(1, Bounds, 0));
        Assert.Equal(Result.Ok, lib.UpdateInteractorBounds(1, Bounds));
        Assert.Equal(Result.Ok, lib.UpdateInteractorZ(1, 2));
        Assert.Equal(Result.Ok, lib.UpdateInteractorStandardWeightDistributionTypes(1, WeightDistributionType.Occluder));
        // For unknown id 9, bounds and Z updates only warn, while changing weight types or
        // removing returns an error.
        Assert.Equal(Result.WarningUnknownInteractorId, lib.UpdateInteractorBounds(9, Bounds));
        Assert.Equal(Result.WarningUnknownInteractorId, lib.UpdateInteractorZ(9, 1));
        Assert.Equal(Result.ErrorUnknownInteractorId, lib.UpdateInteractorStandardWeightDistributionTypes(9, WeightDistributionType.Flat));
        Assert.Equal(Result.ErrorUnknownInteractorId, lib.RemoveInteractor(9));
        Assert.Equal(Result.Ok, lib.RemoveInteractor(1));
        // Removing id 1 a second time fails inside the same transaction, so the removal is seen at
        // once by later lookups.
        Assert.Equal(Result.ErrorUnknownInteractorId, lib.RemoveInteractor(1));
        Assert.Equal(Result.Ok, lib.CommitInteractorUpdates());
        // The successful commit ended the transaction, so committing again only warns.
        Assert.Equal(Result.WarningNotInTransaction, lib.CommitInteractorUpdates());
      }
    }

    [Fact]
    public void CustomWeightDistributionsFollowTheirRules()
    {
      using (var lib = InteractionLibFactory.CreateInteractionLib(FieldOfUse.Interactive))
      {
        // The 2 by 2 bitmap holds four bytes; a width of 0 is refused. The distribution is added
        // without a transaction, but binding to it needs one.
        var bitmap = new byte[] { 1, 0, 0, 1 };
        Assert.Equal(Result.ErrorInvalidParamValue, lib.AddOrUpdateCustomWeightDistributionBitmap(7, false, true, 0, 2, bitmap));
        Assert.Equal(Result.Ok, lib.AddOrUpdateCustomWeightDistributionBitmap(7, false, true, 2, 2, bitmap));
        Assert.Equal(Result.ErrorNotInTransaction, lib.AddOrUpdateBindingToCustomWeightDistribution(1, 7));

        lib.BeginInteractorUpdates();
        lib.AddOrUpdateInteractor(1, Bounds, 0);
        // An unknown distribution 8 and an unknown interactor 9 each give their own error before
        // the valid binding of 1 to 7 succeeds.
        Assert.Equal(Result.ErrorUnknownWeightDistributionId, lib.AddOrUpdateBindingToCustomWeightDistribution(1, 8));
        Assert.Equal(Result.ErrorUnknownInteractorId, lib.AddOrUpdateBindingToCustomWeightDistribution(9, 7));
        Assert.Equal(Result.Ok, lib.AddOrUpdateBindingToCustomWeightDistribution(1, 7));
        lib.CommitInteractorUpdates();
        // Once committed, the binding keeps distribution 7 from being removed.
        Assert.Equal(Result.ErrorCustomWeightDistributionInUse, lib.RemoveCustomWeightDistributionBitmap(7));

        // The removal takes effect at Commit: until then the binding is still in use.
        lib.BeginInteractorUpdates();
        Assert.Equal(Result.Ok, lib.RemoveBindingToCustomWeightDistribution(1, 7));
        Assert.Equal(Result.ErrorCustomWeightDistributionInUse, lib.RemoveCustomWeightDistributionBitmap(7));
        lib.CommitInteractorUpdates();
        // With the binding removal committed, removal succeeds, and removing the same id again
        // only warns.
        Assert.Equal(Result.Ok, lib.RemoveCustomWeightDistributionBitmap(7));
        Assert.Equal(Result.WarningUnknownWeightDistributionId, lib.RemoveCustomWeightDistributionBitmap(7));
      }
    }

    [Fact]
    public void DisplayAreaAndDensityRefuseInvalidSizes()
    {
      using (var lib = InteractionLibFactory.CreateInteractionLib(FieldOfUse.Interactive))
      {
        // Zero width, negative height and a negative fourth argument are refused, while zeros in
        // the other positions plus a name are accepted.
        Assert.Equal(Result.ErrorInvalidParamValue, lib.CoordinateTransformAddOrUpdateDisplayArea(0, 1080));
        Assert.Equal(Result.ErrorInvalidParamValue, lib.CoordinateTransformAddOrUpdateDisplayArea(1920, -1));
        Assert.Equal(Result.ErrorInvalidParamValue, lib.CoordinateTransformAddOrUpdateDisplayArea(1920, 1080, 0, -1));
        Assert.Equal(Result.Ok, lib.CoordinateTransformAddOrUpdateDisplayArea(1920, 1080, 0, 0, 0, 0, "second"));
        // Density is refused for 0 and for -1 and accepted for 4 by 4.
        Assert.Equal(Result.ErrorInvalidParamValue, lib.CoordinateTransformSetDisplayDensity(0, 4));
        Assert.Equal(Result.ErrorInvalidParamValue, lib.CoordinateTransformSetDisplayDensity(4, -1));
        Assert.Equal(Result.Ok, lib.CoordinateTransformSetDisplayDensity(4, 4));
      }
    }

    [Fact]
    public void WithoutADeviceCapabilitiesAreUnknownAndUpdatesFindNoDevice()
    {
      // The samples file is missing, so there is no device.
      EyeTrackerTests.UseSamples(null);
      using (var lib = InteractionLibFactory.CreateInteractionLib(FieldOfUse.Interactive))
      {
        // With no device, every StreamType value returns Ok with Capability.Unknown, while the
        // cast value 5 returns ErrorStreamTypeNotAvailable.
        foreach (StreamType stream in Enum.GetValues(typeof(StreamType)))
        {
          Assert.Equal(Result.Ok, lib.GetDataStreamCapability(stream, out var capability));
          Assert.Equal(Capability.Unknown, capability);
        }
        Assert.Equal(Result.ErrorStreamTypeNotAvailable, lib.GetDataStreamCapability((StreamType)5, out _));

        // Waiting for a connection ends in a timeout warning, and each update call then warns that
        // there is no device.
        Assert.Equal(Result.WarningTimeout, lib.WaitForDeviceConnection());
        Assert.Equal(Result.WarningNoDeviceAvailable, lib.Update());
        Assert.Equal(Result.WarningNoDeviceAvailable, lib.WaitForDeviceDataAvailable());
        Assert.Equal(Result.WarningNoDeviceAvailable, lib.UpdateStreamingDataOutput());
        Assert.Equal(Result.WarningNoDeviceAvailable, lib.UpdateInteraction());
        // WaitAndUpdate(50) still takes about its 50 ms argument before returning; the check
        // allows 45 ms for timer slack.
        var clock = Stopwatch.StartNew();
        Assert.Equal(Result.WarningNoDeviceAvailable, lib.WaitAndUpdate(50));
        Assert.True(clock.ElapsedMilliseconds >= 45);
      }
    }
  }
}
