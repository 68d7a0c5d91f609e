/*
 * Runs the interaction lib end to end under xUnit against a text file of samples, one per line: a
 * timestamp, a stream name, then values. UseSamples writes that text and points
 * EYE_TRACKER_SAMPLES at it before each lib is created. Each test registers display areas,
 * interactors and handlers, steps frames with Update or its three parts, and compares what the
 * handlers recorded with an expected list. The adapter test instead supplies gaze through a native
 * function table and a samples file that does not exist.
 */
using Xunit;

// The tests share EYE_TRACKER_SAMPLES, so none runs beside another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace InteractionLib.Tests
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using System.Runtime.InteropServices;
  using Tobii.InteractionLib;

  public class EyeTrackerTests
  {
    /// <summary>
    /// Two frames of every stream: the eye tracker stand-in plays them in order.
    /// </summary>
    private const string AllStreams =
        "# a comment, then a blank line\n\n" +
        "100 gaze 1 0.25 0.5\n100 responsive 1 0.5 0.75\n100 origin 1 -30 5 600 0 30 5 610\n" +
        "100 presence 2\n100 head 1 1 2 600 1 1 0 0.1 0.2 0.3\n" +
        "200 gaze 0 0.5 0.5\n200 presence 1\n";

    /// <summary>
    /// Binds to the C library by the name "libc", so these tests need a platform where that name
    /// resolves.
    /// </summary>
    [DllImport("libc")]
    private static extern int setenv(string name, string value, int overwrite);

    /// <summary>
    /// Writes a samples file and points the eye tracker stand-in at it; the process environment
    /// that native getenv reads is set directly.
    /// </summary>
    internal static void UseSamples(string samples)
    {
      // A fresh Guid per call gives every test its own file; with null samples nothing is written,
      // so the variable names a missing file.
      var path = Path.Combine(Path.GetTempPath(), "eye-tracker-samples-" + Guid.NewGuid() + ".txt");
      if (samples != null)
      {
        File.WriteAllText(path, samples);
      }
      setenv("EYE_TRACKER_SAMPLES", path, 1);
    }

    private static string GazeFocusSamples(params string[] points)
    {
      // For example, ("1 0.25 0.5", "1 0.75 0.5") gives "1 gaze 1 0.25 0.5\n2 gaze 1 0.75 0.5\n";
      // timestamps count from 1.
      return string.Concat(points.Select((point, i) => $"{i + 1} gaze {point}\n"));
    }

    [Fact]
    public void EachStreamDeliversTheFileValuesUntilItsLastHandlerIsRemoved()
    {
      UseSamples(AllStreams);
      var events = new List<string>();
      GazePointDataCallback gaze = d => events.Add($"gaze {d.timestamp_us} {d.validity} {d.x} {d.y}");
      ResponsiveGazePointDataCallback responsive = d => events.Add($"responsive {d.validity} {d.x} {d.y}");
      GazeOriginDataCallback origin = d => events.Add($"origin {d.leftValidity} {d.left_x} {d.left_y} {d.left_z} {d.rightValidity} {d.right_x} {d.right_y} {d.right_z}");
      PresenceDataCallback presence = d => events.Add($"presence {d.timestamp_us} {d.presence}");
      HeadPoseDataCallback head = d => events.Add($"head {d.position_validity} {d.position_x} {d.position_y} {d.position_z} {d.rotation_validity_x} {d.rotation_validity_y} {d.rotation_validity_z} {d.rotation_x} {d.rotation_y} {d.rotation_z}");
      using (var lib = InteractionLibFactory.CreateInteractionLib(FieldOfUse.Interactive))
      {
        // A 1 × 1 area makes each gaze coordinate come out unchanged, such as 0.25 and 0.5.
        lib.CoordinateTransformAddOrUpdateDisplayArea(1, 1);
        lib.GazePointDataEvent += gaze;
        lib.ResponsiveGazePointDataEvent += responsive;
        lib.GazeOriginDataEvent += origin;
        lib.PresenceDataEvent += presence;
        // Adding the same presence handler twice makes each presence sample be recorded twice.
        lib.PresenceDataEvent += presence;
        lib.HeadPoseDataEvent += head;

        Assert.Equal(Result.Ok, lib.Update());
        Assert.Equal(new[]
        {
          "gaze 100 Valid 0.25 0.5", "responsive Valid 0.5 0.75", "origin Valid -30 5 600 Invalid 30 5 610",
          "presence 100 Present", "presence 100 Present", "head Valid 1 2 600 Valid Valid Invalid 0.1 0.2 0.3",
        }, events);

        events.Clear();
        lib.GazePointDataEvent -= gaze;
        lib.ResponsiveGazePointDataEvent -= responsive;
        lib.GazeOriginDataEvent -= origin;
        // One of the two presence registrations remains, so frame 200 still reports Away, while
        // its gaze sample goes unrecorded.
        lib.PresenceDataEvent -= presence;
        lib.HeadPoseDataEvent -= head;
        Assert.Equal(Result.Ok, lib.Update());
        Assert.Equal(new[] { "presence 200 Away" }, events);

        lib.PresenceDataEvent -= presence;
        // Both frames have been read, so the update reports no device; the Ok that follows adds
        // nothing, because no handler is left.
        Assert.Equal(Result.WarningNoDeviceAvailable, lib.Update());
        Assert.Equal(Result.Ok, lib.Update());
        Assert.Single(events);
      }
    }

    [Fact]
    public void GazePointsComeOutInTheCurrentDisplayAreasUnits()
    {
      UseSamples("1 gaze 1 0.5 0.5\n1 responsive 1 0.25 1\n2 gaze 1 0.5 0.5\n3 gaze 1 0.5 0.5\n");
      var points = new List<(float, float)>();
      using (var lib = InteractionLibFactory.CreateInteractionLib(FieldOfUse.Interactive))
      {
        lib.GazePointDataEvent += d => points.Add((d.x, d.y));
        lib.ResponsiveGazePointDataEvent += d => points.Add((d.x, d.y));

        // With no display area yet, frame 1 is not delivered, neither its gaze nor its responsive
        // point.
        Assert.Equal(Result.WarningInsufficientInformationForCoordinateTransform, lib.Update());
        Assert.Empty(points);

        lib.CoordinateTransformAddOrUpdateDisplayArea(1920, 1080);
        lib.CoordinateTransformAddOrUpdateDisplayArea(100, 100, 200, 100, 10, 20, "right");
        lib.CoordinateTransformSetOriginOffset(5, 5);
        // The asserted (105, 65) fits x = 10 + 0.5 × 200 − 5 and y = 20 + 0.5 × 100 − 5: the
        // area's origin plus the point scaled by virtual size, minus the origin offset.
        Assert.Equal(Result.Ok, lib.Update());
        // An empty id updates the current display area, "right"; without virtual units it uses user units.
        lib.CoordinateTransformAddOrUpdateDisplayArea(100, 300);
        Assert.Equal(Result.Ok, lib.Update());
      }
      Assert.Equal(new[] { (105f, 65f), (45f, 145f) }, points);
    }

    [Fact]
    public void GazeFocusFollowsTheGazeAcrossInteractors()
    {
      UseSamples(GazeFocusSamples("1 0.25 0.5", "1 0.75 0.5", "0 0.75 0.5", "1 0.75 0.5", "1 0.75 0.5", "1 0.75 0.5", "1 0.25 0.5", "1 0.25 0.5"));
      var focus = new List<string>();
      using (var lib = InteractionLibFactory.CreateInteractionLib(FieldOfUse.Interactive))
      {
        lib.GazeFocusEvent += f => focus.Add($"{f.timestamp_us}:{f.interactorId}{(f.hasFocus ? "+" : "-")}");
        lib.CoordinateTransformAddOrUpdateDisplayArea(100, 100);
        // The map has 2 columns and 1 row: byte 1 covers the left half and byte 0 the right half.
        lib.AddOrUpdateCustomWeightDistributionBitmap(7, false, true, 2, 1, new byte[] { 1, 0 });
        lib.BeginInteractorUpdates();
        lib.AddOrUpdateInteractor(1, new Rectangle { x = 0, y = 0, w = 50, h = 100 }, 0);
        lib.AddOrUpdateInteractor(2, new Rectangle { x = 50, y = 0, w = 50, h = 100 }, 0);
        lib.CommitInteractorUpdates();
        lib.Update(); // 1: left
        lib.Update(); // 2: right
        lib.Update(); // 3: an invalid point
        lib.BeginInteractorUpdates();
        lib.AddOrUpdateInteractor(3, new Rectangle { x = 0, y = 0, w = 100, h = 100 }, 1);
        lib.Update(); // 4: interactor 3 is not committed yet
        lib.CommitInteractorUpdates();
        lib.Update(); // 5: interactor 3 is on top
        lib.BeginInteractorUpdates();
        lib.AddOrUpdateBindingToCustomWeightDistribution(3, 7);
        lib.CommitInteractorUpdates();
        lib.Update(); // 6: the stencil map is 0 on the right
        lib.Update(); // 7: and 1 on the left
        lib.BeginInteractorUpdates();
        lib.UpdateInteractorStandardWeightDistributionTypes(3, WeightDistributionType.Occluder);
        lib.CommitInteractorUpdates();
        lib.Update(); // 8: interactor 3 occludes
      }
      // Within one frame the loss is listed before the gain, as in "2:1-", "2:2+". At frame 8 the
      // left point reaches neither interactor 3 nor interactor 1 beneath it.
      Assert.Equal(new[] { "1:1+", "2:1-", "2:2+", "3:2-", "4:2+", "5:2-", "5:3+", "6:3-", "6:2+", "7:2-", "7:3+", "8:3-" }, focus);
    }

    [Fact]
    public void CapabilitiesFollowConnectionSubscriptionAndDisconnection()
    {
      UseSamples("1 gaze 1 0.5 0.5\n1 presence 2\n");
      var changes = 0;
      using (var lib = InteractionLibFactory.CreateInteractionLib(FieldOfUse.Interactive))
      {
        // Capabilities are read in Enum.GetValues order, and each query's Result is ignored.
        Capability[] Capabilities() => Enum.GetValues(typeof(StreamType)).Cast<StreamType>()
            .Select(stream => { lib.GetDataStreamCapability(stream, out var capability); return capability; }).ToArray();
        lib.DataStreamCapabilitiesChangedEvent += () => changes++;

        Assert.Equal(Result.Ok, lib.WaitForDeviceConnection());
        Assert.Equal(Result.Ok, lib.WaitForDeviceConnection());
        // The second connection call, made while already connected, raises no further change
        // event.
        Assert.Equal(1, changes);
        Assert.Equal(new[] { Capability.Available, Capability.Unavailable, Capability.Available, Capability.Unavailable, Capability.Unavailable }, Capabilities());

        lib.PresenceDataEvent += d => { };
        Assert.Equal(Capability.Enabled, Capabilities()[(int)StreamType.PresenceData]);
        Assert.Equal(Result.Ok, lib.WaitForDeviceDataAvailable());
        // By the time this frame has been read, the subscription has raised the second change.
        Assert.Equal(2, changes);

        // The file holds a single frame, so this second read finds no data; the resulting
        // disconnection resets every capability to Unknown.
        Assert.Equal(Result.WarningNoDeviceAvailable, lib.WaitForDeviceDataAvailable());
        Assert.Equal(3, changes);
        Assert.All(Capabilities(), capability => Assert.Equal(Capability.Unknown, capability));
      }
    }

    [Fact]
    public void TheThreeStepUpdateMatchesUpdate()
    {
      UseSamples(AllStreams);
      var runs = new List<string>[2];
      for (var run = 0; run < 2; run++)
      {
        var events = runs[run] = new List<string>();
        using (var lib = InteractionLibFactory.CreateInteractionLib(FieldOfUse.Interactive))
        {
          lib.CoordinateTransformAddOrUpdateDisplayArea(100, 100);
          lib.BeginInteractorUpdates();
          lib.AddOrUpdateInteractor(1, new Rectangle { x = 0, y = 0, w = 50, h = 100 }, 0);
          lib.CommitInteractorUpdates();
          lib.GazeFocusEvent += f => events.Add($"focus {f.timestamp_us} {f.interactorId} {f.hasFocus}");
          lib.GazePointDataEvent += d => events.Add($"gaze {d.x} {d.y}");
          lib.PresenceDataEvent += d => events.Add($"presence {d.presence}");
          if (run == 1)
          {
            // Only the three-step run connects explicitly before its first frame.
            lib.WaitForDeviceConnection();
          }
          for (var frame = 0; frame < 3; frame++)
          {
            // The array evaluates all three calls in order even when one fails; FirstOrDefault
            // keeps the first failure, or default(Result) if every call succeeds.
            var result = run == 0 ? lib.Update()
                : new[] { lib.WaitForDeviceDataAvailable(), lib.UpdateStreamingDataOutput(), lib.UpdateInteraction() }.FirstOrDefault(r => r != Result.Ok);
            events.Add(result.ToString());
          }
        }
      }
      // Three frames, each closing with its result string, produce 9 entries; the second run must
      // match the first line for line.
      Assert.Equal(9, runs[0].Count);
      Assert.Equal(runs[0], runs[1]);
    }

    [Fact]
    public void ACustomAdapterDrivesTheFocusWithoutADevice()
    {
      UseSamples(null);
      GetGazePoint getGazePoint = (IntPtr context, out GazePointData point) =>
      {
        point = new GazePointData { timestamp_us = 42, validity = Validity.Valid, x = 0.25f, y = 0.5f };
        // A return of 1 is what makes the point at (0.25, 0.5) with timestamp 42 count as
        // delivered.
        return 1;
      };
      // The table has two pointer-sized slots: slot 0 stays zero and slot 1 holds the gaze-point
      // function.
      var table = Marshal.AllocHGlobal(2 * IntPtr.Size);
      Marshal.WriteIntPtr(table, IntPtr.Zero);
      Marshal.WriteIntPtr(table, IntPtr.Size, Marshal.GetFunctionPointerForDelegate(getGazePoint));
      var focus = new List<string>();
      try
      {
        using (var lib = InteractionLibFactory.CreateInteractionLib(FieldOfUse.Interactive, table))
        {
          lib.GazeFocusEvent += f => focus.Add($"{f.timestamp_us}:{f.interactorId}{(f.hasFocus ? "+" : "-")}");
          lib.CoordinateTransformAddOrUpdateDisplayArea(100, 100);
          lib.BeginInteractorUpdates();
          lib.AddOrUpdateInteractor(1, new Rectangle { x = 0, y = 0, w = 50, h = 100 }, 0);
          // On equal z the interactor added last is on top.
          lib.AddOrUpdateInteractor(2, new Rectangle { x = 0, y = 0, w = 100, h = 100 }, 0);
          lib.CommitInteractorUpdates();

          Assert.Equal(Result.Ok, lib.Update());
          // Removing the adapter leaves only the missing samples file, so the next update reports
          // no device, and no focus loss is recorded.
          Assert.Equal(Result.Ok, lib.SetAdapter(IntPtr.Zero));
          Assert.Equal(Result.WarningNoDeviceAvailable, lib.Update());
        }
      }
      finally
      {
        // The table is freed only after the using block has disposed the lib.
        Marshal.FreeHGlobal(table);
        // A function pointer does not root its delegate, so the delegate is kept alive until the
        // native side can no longer call it.
        GC.KeepAlive(getGazePoint);
      }
      Assert.Equal(new[] { "42:2+" }, focus);
    }

    /// <summary>
    /// Cdecl matches the calling convention of the native library's other calls.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int GetGazePoint(IntPtr context, out GazePointData point);
  }
}
