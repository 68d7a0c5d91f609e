/*
 * Builds a logging interaction lib and maps a 1920 × 1080 display area. It then commits two
 * interactors that split the area into left and right halves and attaches a console printer to
 * every event. WaitAndUpdate runs until it returns something other than Ok, and that result is
 * printed.
 */
namespace InteractionLib.Example
{
  using System;
  using System.Linq;
  using Tobii.InteractionLib;

  /// <summary>
  /// Uses the library as a caller does: two interactors side by side on a 1920 × 1080 display
  /// area, every event printed, updates until the eye tracker has nothing more.
  /// </summary>
  public static class Program
  {
    /// <summary>
    /// Runs on the samples file that EYE_TRACKER_SAMPLES names.
    /// </summary>
    public static void Main()
    {
      using (var lib = InteractionLibFactory.CreateInteractionLib(FieldOfUse.Interactive, (level, text) => Console.WriteLine($"log {level}: {text}"), LoggingLevel.Info))
      {
        lib.CoordinateTransformAddOrUpdateDisplayArea(1920, 1080);
        lib.BeginInteractorUpdates();
        // Interactor 1 spans x 0–960 and interactor 2 spans x 960–1920, so a point at x 480 falls
        // in 1 and one at x 1440 falls in 2; both have z 0.
        lib.AddOrUpdateInteractor(1, new Rectangle { x = 0, y = 0, w = 960, h = 1080 }, 0);
        lib.AddOrUpdateInteractor(2, new Rectangle { x = 960, y = 0, w = 960, h = 1080 }, 0);
        lib.CommitInteractorUpdates();

        lib.GazeFocusEvent += f => Console.WriteLine($"{f.timestamp_us} gaze focus: interactor {f.interactorId} {(f.hasFocus ? "has" : "lost")} the focus");
        lib.GazePointDataEvent += d => Console.WriteLine($"{d.timestamp_us} gaze point: {d.validity} ({d.x}, {d.y})");
        lib.ResponsiveGazePointDataEvent += d => Console.WriteLine($"{d.timestamp_us} responsive gaze point: {d.validity} ({d.x}, {d.y})");
        lib.GazeOriginDataEvent += d => Console.WriteLine($"{d.timestamp_us} gaze origin: left {d.leftValidity} ({d.left_x}, {d.left_y}, {d.left_z}), right {d.rightValidity} ({d.right_x}, {d.right_y}, {d.right_z})");
        lib.PresenceDataEvent += d => Console.WriteLine($"{d.timestamp_us} presence: {d.presence}");
        lib.HeadPoseDataEvent += d => Console.WriteLine($"{d.timestamp_us} head pose: position {d.position_validity} ({d.position_x}, {d.position_y}, {d.position_z}), rotation ({d.rotation_validity_x}, {d.rotation_validity_y}, {d.rotation_validity_z}) ({d.rotation_x}, {d.rotation_y}, {d.rotation_z})");
        // Every StreamType value is queried in enum order; the Result of each query is ignored, so
        // only the out capability is printed.
        lib.DataStreamCapabilitiesChangedEvent += () => Console.WriteLine("capabilities: " + string.Join(", ",
            Enum.GetValues(typeof(StreamType)).Cast<StreamType>().Select(stream => { lib.GetDataStreamCapability(stream, out var capability); return $"{stream} {capability}"; })));

        Result result;
        // The body is empty because output comes from the handlers; the first result other than Ok
        // ends the loop.
        while ((result = lib.WaitAndUpdate()) == Result.Ok)
        {
        }
        Console.WriteLine($"WaitAndUpdate: {result}");
      }
    }
  }
}
