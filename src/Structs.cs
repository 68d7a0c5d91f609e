namespace Tobii.InteractionLib
{
  using System.Runtime.InteropServices;

  /// <summary>
  /// Fields of use for Interaction Lib.
  /// </summary>
  public enum FieldOfUse
  {
    /// <summary>
    /// The resulting data will not be stored or transfered outside of the app.
    /// </summary>
    Interactive = 1,
    /// <summary>
    /// This is an alias with the same value, 1, as Interactive. Comparisons and casts treat the two
    /// names as identical. Enum.ToString and the debugger may show either name.
    /// </summary>
    StoreOrTransferFalse = Interactive,

    /// <summary>
    /// The resulting data can be stored or transfered.
    /// </summary>
    Analytical = 2,
    /// <summary>
    /// This is an alias with the same value, 2, as Analytical. A switch cannot have case labels for
    /// both names, because they are the same constant.
    /// </summary>
    StoreOrTransferTrue = Analytical,
  }

  /// <summary>
  /// Interactor bounds, passed by value to the native side, in the caller's coordinate units.
  /// </summary>
  public struct Rectangle
  {
    /// <summary>
    /// Left edge.
    /// </summary>
    public float x;

    /// <summary>
    /// Top edge.
    /// </summary>
    public float y;

    /// <summary>
    /// Width.
    /// </summary>
    public float w;

    /// <summary>
    /// Height.
    /// </summary>
    public float h;
  }

  /// <summary>
  /// Gaze focus data.
  /// </summary>
  public struct GazeFocus
  {
    /// <summary>
    /// Timestamp.
    /// </summary>
    public long timestamp_us;

    /// <summary>
    /// Interactor id.
    /// </summary>
    public ulong interactorId;

    /// <summary>
    /// Wether if the interactor has focus.
    /// </summary>
    [MarshalAs(UnmanagedType.U1)]
    public bool hasFocus;
  }

  /// <summary>
  /// Callback register when gaze focus data changes.
  /// </summary>
  /// <param name="gazeFocus">A <see cref="GazeFocus"/> instance.</param>
  /// <param name="context">The context that was registered in the <see cref="StaticGazeFocusCallback"/></param>
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
  public delegate void StaticGazeFocusCallback(GazeFocus gazeFocus, System.IntPtr context);

  /// <summary>
  /// Gaze point data.
  /// </summary>
  public struct GazePointData
  {
    /// <summary>
    /// Timestamp.
    /// </summary>
    public long timestamp_us;

    /// <summary>
    /// The validity of the data.
    /// </summary>
    public Validity validity;

    /// <summary>
    /// The x coordinate.
    /// </summary>
    public float x;

    /// <summary>
    /// The y coordinate.
    /// </summary>
    public float y;
  }

  /// <summary>
  /// Callback registered when gaze point changes.
  /// </summary>
  /// <param name="gazePointData">A <see cref="GazePointData"/> instance.</param>
  /// <param name="context">The context that was registered in the <see cref="StaticGazePointDataCallback"/></param>
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
  public delegate void StaticGazePointDataCallback(GazePointData gazePointData, System.IntPtr context);

  /// <summary>
  /// Gaze origin data.
  /// </summary>
  public struct GazeOriginData
  {
    /// <summary>
    /// Timestamp.
    /// </summary>
    public long timestamp_us;

    /// <summary>
    /// Left eye validity.
    /// </summary>
    public Validity leftValidity;

    /// <summary>
    /// Left eye position x.
    /// </summary>
    public float left_x;

    /// <summary>
    /// Left eye position y.
    /// </summary>
    public float left_y;

    /// <summary>
    /// Left eye position z.
    /// </summary>
    public float left_z;

    /// <summary>
    /// Right eye validity.
    /// </summary>
    public Validity rightValidity;

    /// <summary>
    /// Right eye position x.
    /// </summary>
    public float right_x;

    /// <summary>
    /// Right eye position y.
    /// </summary>
    public float right_y;

    /// <summary>
    /// Right eye position z.
    /// </summary>
    public float right_z;
  }

  /// <summary>
  /// Callback registered when gaze origin changes.
  /// </summary>
  /// <param name="gazeOriginData">A <see cref="GazeOriginData"/> instance.</param>
  /// <param name="context">The context that was registered in the <see cref="StaticGazeOriginDataCallback"/></param>
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
  public delegate void StaticGazeOriginDataCallback(GazeOriginData gazeOriginData, System.IntPtr context);

  /// <summary>
  /// Presence data.
  /// </summary>
  public struct PresenceData
  {
    /// <summary>
    /// Timestamp.
    /// </summary>
    public long timestamp_us;

    /// <summary>
    /// Wether the user is present or not.
    /// </summary>
    public Presence presence;
  }

  /// <summary>
  /// Callback registered when presence changes.
  /// </summary>
  /// <param name="presenceData">A <see cref="PresenceData"/> instance.</param>
  /// <param name="context">The context that was registered in the <see cref="StaticPresenceDataCallback"/></param>
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
  public delegate void StaticPresenceDataCallback(PresenceData presenceData, System.IntPtr context);

  /// <summary>
  /// Head pose data.
  /// </summary>
  public struct HeadPoseData
  {
    /// <summary>
    /// Timestamp.
    /// </summary>
    public long timestamp_us;

    /// <summary>
    /// Position validity.
    /// </summary>
    public Validity position_validity;

    /// <summary>
    /// Position X.
    /// </summary>
    public float position_x;

    /// <summary>
    /// Position y.
    /// </summary>
    public float position_y;

    /// <summary>
    /// Position z.
    /// </summary>
    public float position_z;

    /// <summary>
    /// Rotation validity  x.
    /// </summary>
    public Validity rotation_validity_x;

    /// <summary>
    /// Rotation validity  y.
    /// </summary>
    public Validity rotation_validity_y;

    /// <summary>
    /// Rotation validity  z.
    /// </summary>
    public Validity rotation_validity_z;

    /// <summary>
    /// Rotation X.
    /// </summary>
    public float rotation_x;

    /// <summary>
    /// Rotation Y.
    /// </summary>
    public float rotation_y;

    /// <summary>
    /// Rotation Z.
    /// </summary>
    public float rotation_z;
  }

  /// <summary>
  /// Callback registered when head pose changes.
  /// </summary>
  /// <param name="headPoseData">A <see cref="HeadPoseData"/> instance.</param>
  /// <param name="context">The context that was registered in the <see cref="StaticHeadPoseDataCallback"/></param>
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
  public delegate void StaticHeadPoseDataCallback(HeadPoseData headPoseData, System.IntPtr context);

  /// <summary>
  /// Responsive Gaze point data.
  /// </summary>
  public struct ResponsiveGazePointData
  {
    /// <summary>
    /// Timestamp.
    /// </summary>
    public long timestamp_us;

    /// <summary>
    /// The validity of the data.
    /// </summary>
    public Validity validity;

    /// <summary>
    /// The x coordinate.
    /// </summary>
    public float x;

    /// <summary>
    /// The y coordinate.
    /// </summary>
    public float y;
  }

  /// <summary>
  /// Callback registered when responsive gaze point changes.
  /// </summary>
  /// <param name="responsiveGazePointData">A <see cref="ResponsiveGazePointData"/> instance.</param>
  /// <param name="context">The context that was registered in the <see cref="StaticResponsiveGazePointDataCallback"/></param>
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
  public delegate void StaticResponsiveGazePointDataCallback(ResponsiveGazePointData responsiveGazePointData, System.IntPtr context);

  /// <summary>
  /// Logger levels.
  /// </summary>
  public enum LoggingLevel
  {
    /// <summary>
    /// Error
    /// </summary>
    Error,

    /// <summary>
    /// Warning
    /// </summary>
    Warn,

    /// <summary>
    /// Informational
    /// </summary>
    Info,

    /// <summary>
    /// Debug
    /// </summary>
    Debug,

    /// <summary>
    /// Trace
    /// </summary>
    Trace,
  }

  /// <summary>
  /// Result defines if the function was ok or not. All positive values are OK, all negative values are fatal errors.
  /// </summary>
  public enum Result
  {
    /// <summary>
    /// An unknown error occurred.
    /// </summary>
    ErrorUnknown = -1000,

    /// <summary>
    /// Stream type not available.
    /// </summary>
    ErrorStreamTypeNotAvailable = -999,

    /// <summary>
    /// Attempt to execute an interactor update function when not in transaction
    /// ALL calls to the interactor update functions must be bracketed by BeginInteractorUpdates()
    /// and CommitInteractorUpdates().
    /// </summary>
    ErrorNotInTransaction = -998,

    /// <summary>
    /// An unknown interactor id was specified.
    /// </summary>
    ErrorUnknownInteractorId = -997,

    /// <summary>
    /// An unknown weight distribution id was specified.
    /// </summary>
    ErrorUnknownWeightDistributionId = -996,

    /// <summary>
    /// An attempt to remove a weight distribution that is in use.
    /// </summary>
    ErrorCustomWeightDistributionInUse = -995,

    /// <summary>
    /// An invalid value was passed to a function.
    /// </summary>
    ErrorInvalidParamValue = -994,

    /// <summary>
    /// No adapter set in InteractonLib
    /// </summary>
    ErrorNoAdapterSet = -993,

    /// <summary>
    /// Allocation of memory failed
    /// </summary>
    AllocationFailed = -992,

    /// <summary>
    /// The operation was performed without taking exception.
    /// </summary>
    Ok = 0,

    /// <summary>
    /// An attempt to commit the interactor list was made but the commit called without
    /// BeginInteractorUpdates() being called first.
    /// </summary>
    WarningNotInTransaction,

    /// <summary>
    /// An attempt was made to start an interactor list transaction whilst a previous transaction
    /// was still in the pending stage.
    /// </summary>
    WarningAlreadyInTransaction,

    /// <summary>
    /// Raised if a call is made to UpdateInteractorBounds or UpdateInteractorZ with a bogus Id
    /// </summary>
    WarningUnknownInteractorId,

    /// <summary>
    /// An attempt was made to remove a weight distribution that wasn't previously added
    /// </summary>
    WarningUnknownWeightDistributionId,

    /// <summary>
    /// The result could not be returned because the required transforms has not been set up.
    /// </summary>
    WarningInsufficientInformationForCoordinateTransform,

    /// <summary>
    /// No adapter set in InteractonLib
    /// </summary>
    WarningNoAdapterSet,

    /// <summary>
    /// No device is conencted, or failed API due to device is not available
    /// </summary>
    WarningNoDeviceAvailable,

    /// <summary>
    /// Time out is happened
    /// </summary>
    WarningTimeout
  };

  /// <summary>
  /// Presence values
  /// </summary>
  public enum Presence
  {
    /// <summary>
    /// Unknown.
    /// </summary>
    Unknown = 0,

    /// <summary>
    /// Away.
    /// </summary>
    Away = 1,

    /// <summary>
    /// Present.
    /// </summary>
    Present = 2
  };

  /// <summary>
  /// Validity values.
  /// </summary>
  public enum Validity
  {
    /// <summary>
    /// Invalid data.
    /// </summary>
    Invalid = 0,

    /// <summary>
    /// Valid data.
    /// </summary>
    Valid = 1
  }

  /// <summary>
  /// Stream type.
  /// </summary>
  public enum StreamType : int
  {
    /// <summary>
    /// Gaze point data stream.
    /// </summary>
    GazePointData = 0,

    /// <summary>
    /// Gaze origin data stream.
    /// </summary>
    GazeOriginData = 1,

    /// <summary>
    /// Presence data stream.
    /// </summary>
    PresenceData = 2,

    /// <summary>
    /// Head pose data stream.
    /// </summary>
    HeadPoseData = 3,

    /// <summary>
    /// Responsive gaze point data stream.
    /// </summary>
    ResponsiveGazePointData = 4,
  }

  /// <summary>
  /// Stream capability.
  /// </summary>
  public enum Capability
  {
    /// <summary>
    /// Capability unknown due to no eye tracker connection or no update received.
    /// </summary>
    Unknown = 0,

    /// <summary>
    /// Capability unavailable.
    /// </summary>
    Unavailable = 1,

    /// <summary>
    /// Capability available.
    /// </summary>
    Available = 2,

    /// <summary>
    /// Capability available and enabled.
    /// </summary>
    Enabled = 3
  }

  /// <summary>
  /// Data stream capability changed callback.
  /// </summary>
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
  public delegate void StaticDataStreamCapabilitiesChangedCallback(System.IntPtr context);

  /// <summary>
  /// DEPRECATED
  /// Enum defining supported weight distribution types
  /// This enumeration is used in API calls that work with weight distributions
  /// </summary>
  public enum WeightDistributionType
  {
    /// <summary>
    /// The gaze position is preferred anywhere inside the interactors bounding box
    /// </summary>
    Flat = 0,
    /// <summary>
    /// The gaze position is affected around the center of the interactors bounding box. This is the default.
    /// </summary>
    CenterWeighted = 1 << 0,
    /// <summary>
    /// The gaze position is affected towards te left edge of the interactors bounding box.
    /// </summary>
    LeftWeighted = 1 << 1,
    /// <summary>
    /// The gaze position is affected towards te right edge of the interactors bounding box.
    /// </summary>
    RightWeighted = 1 << 2,
    /// <summary>
    /// The gaze position is affected towards te top edge of the interactors bounding box.
    /// </summary>
    TopWeighted = 1 << 3,
    /// <summary>
    /// The gaze position is affected towards te bottom edge of the interactors bounding box.
    /// </summary>
    BottomWeighted = 1 << 4,
    /// <summary>
    /// The gaze position is affected towards te top left corner of the interactors bounding box.
    /// </summary>
    TopLeftWeighted = 1 << 5,
    /// <summary>
    /// The gaze position is affected towards te top right corner of the interactors bounding box.
    /// </summary>
    TopRightWeighted = 1 << 6,
    /// <summary>
    /// The gaze position is affected towards te bottom left corner of the interactors bounding box.
    /// </summary>
    BottomLeftWeighted = 1 << 7,
    /// <summary>
    /// The gaze position is affected towards te bottom right corner of the interactors bounding box.
    /// </summary>
    BottomRightWeighted = 1 << 8,
    /// <summary>
    /// The gaze position is affected vertically on the center of the interactors bounding box.
    /// </summary>
    HorizontalLineWeighted = 1 << 9,
    /// <summary>
    /// The gaze position is affected horizontally on the center of the interactors bounding box.
    /// </summary>
    VerticalLineWeighted = 1 << 10,
    /// <summary>
    /// The interactor is an occluding interactor that cannot be selected (used for overlapping interactors).
    /// </summary>
    Occluder = 1 << 14,
  };
}
