namespace Tobii.InteractionLib
{
  using System;
  using System.Runtime.InteropServices;

  /// <summary>
  /// Delegate for receiving gaze focus updates.
  /// </summary>
  /// <param name="gazeFocus">Gaze focus data.</param>
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
  public delegate void GazeFocusCallback(GazeFocus gazeFocus);

  /// <summary>
  /// Delegate for recieving gaze point updates.
  /// </summary>
  /// <param name="gazePointData">Gaze point data.</param>
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
  public delegate void GazePointDataCallback(GazePointData gazePointData);

  /// <summary>
  /// Delegate for recieving gaze origin updates.
  /// </summary>
  /// <param name="gazeOriginData">Gaze origin data.</param>
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
  public delegate void GazeOriginDataCallback(GazeOriginData gazeOriginData);

  /// <summary>
  /// Delegate for recieving presence updates.
  /// </summary>
  /// <param name="presenceData">Presence data.</param>
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
  public delegate void PresenceDataCallback(PresenceData presenceData);

  /// <summary>
  /// Delegate for recieving head pose updates.
  /// </summary>
  /// <param name="headPoseData">HeadPoseData data.</param>
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
  public delegate void HeadPoseDataCallback(HeadPoseData headPoseData);

  /// <summary>
  /// Delegate for recieving responsive gaze point updates.
  /// </summary>
  /// <param name="responsiveGazePointData">ResponsiveGazePointData data.</param>
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
  public delegate void ResponsiveGazePointDataCallback(ResponsiveGazePointData responsiveGazePointData);

  /// <summary>
  /// Delegate for Data Stream Capabilities Changed.
  /// </summary>
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
  public delegate void DataStreamCapabilitiesChangedCallback();

  /// <summary>
  /// Public IL wrapper with C# friendly API.
  /// </summary>
  public interface IInteractionLib : IDisposable
  {
    /// <summary>
    /// Adds or replaces the adapter to be used for fetching the gaze points and updating the interactors.
    /// </summary>
    /// <param name="adapterFunctions">Function table for updating interactors.</param>
    /// <returns>Indicates success or failure.</returns>
    /// <remarks>Will replace existing adapter and is thread safe.
    /// If a custom adapter being set is being invoked when the adapter is being changed, it will not be freed until the call back returns</remarks>
    Result SetAdapter(IntPtr adapterFunctions);

    //// Coordinate Transform

    /// <summary>
    /// Adds or updates the specified display area.
    /// </summary>
    /// <param name="widthUserUnits">The width of the free usage area in "user units", which in practice means pixels</param>
    /// <param name="heightUserUnits">The height of the free usage area in "user units", which in practice means pixels</param>
    /// <param name="widthVirtualUnits">The width of the free usage area in "virtual units".
    /// This should be the width of the free usage area in *any* arbitrary unit since this is "virtual units".</param>
    /// <param name="heightVirtualUnits">The height of the free usage area in "virtual units".
    /// This should be the height of the free usage area in *any* arbitrary unit since this is "virtual units".</param>
    /// <param name="xOriginVirtualUnits">The X origin of the "display area" in the "virtual units" coordinate system</param>
    /// <param name="yOriginVirtualUnits">The Y origin of the "display area" in the "virtual units" coordinate system</param>
    /// <returns>Indicates success or failure.</returns>
    /// <remarks>If virtual units are not specified, user units will be used.
    /// If no Id provided, the existing display area will be updated; otherwise a new display area created. </remarks>
    Result CoordinateTransformAddOrUpdateDisplayArea(
        float widthUserUnits,
        float heightUserUnits,
        float widthVirtualUnits = 0.0f,
        float heightVirtualUnits = 0.0f,
        float xOriginVirtualUnits = 0.0f,
        float yOriginVirtualUnits = 0.0f,
        string virtualDisplayAreaId = "");

    /// <summary>
    /// Sets the origin offset from zero for the specified virtual display area.
    /// </summary>
    /// <param name="xOriginOffsetVirtualUnits">The coordinate in the X axis where with free usage area upper left corner is located</param>
    /// <param name="yOriginOffsetVirtualUnits">The coordinate in the Y axis where with free usage area upper left corner is located</param>
    /// <remarks>This value will be applied to the specified virtual display area</remarks>
    /// <returns>Indicates success or failure.</returns>
    Result CoordinateTransformSetOriginOffset(float xOriginOffsetVirtualUnits, float yOriginOffsetVirtualUnits);

    /// <summary>
    /// Sets the display density, used for resolution independent coordinate calculations.
    /// </summary>
    /// <param name="xUnitsPerMm">The number of "user units" per millimeter on the X axis</param>
    /// <param name="yUnitsPerMm">The numner of "user units" per millimeter on the Y axis</param>
    /// <returns>Indicates success or failure.</returns>
    /// <remarks>The units are sensible values provided by the host *per* millimeter.
    /// The value can be compensation values associated with the actual display DPI or
    /// in the case of a mobile display, the density category returned from Android or iOS.
    /// The actual value is *NOT* in DPI! It is in user units per millimeter. </remarks>
    Result CoordinateTransformSetDisplayDensity(float xUnitsPerMm, float yUnitsPerMm);

    /// <summary>
    /// Begin interactor transaction.
    /// All calls to create, update and delete interactors should be grouped in the same transaction.
    /// </summary>
    /// <returns>Indicates success or failure.</returns>
    Result BeginInteractorUpdates();

    /// <summary>
    /// Commit the current interactor transaction.
    /// </summary>
    /// <returns>Indicates success or failure.</returns>
    Result CommitInteractorUpdates();

    /// <summary>
    /// Add or update an interactor.
    /// Calling this, and the other modification methods, will start an
    /// INTERACTOR TRANSACTION and as such all calls of this type must
    /// be committed by a call to CommitInteractorUpdates.
    /// </summary>
    /// <param name="interactorId">The interactor Id.</param>
    /// <param name="bounds">The interactor bounds.</param>
    /// <param name="z">The nominal z.</param>
    /// <returns>Indicates success or failure.</returns>
    Result AddOrUpdateInteractor(ulong interactorId, Rectangle bounds, float z);

    /// <summary>
    /// Update an interactor's bounds.
    /// </summary>
    /// <param name="interactorId">The interactor Id.</param>
    /// <param name="bounds">The interactor bounds.</param>
    /// <returns>Indicates success or failure.</returns>
    Result UpdateInteractorBounds(ulong interactorId, Rectangle bounds);

    /// <summary>
    /// Update an interactor's nominal z-value.
    /// </summary>
    /// <param name="interactorId">The interactor Id.</param>
    /// <param name="z">The new nominal z to be used when outputting gaze focus msgs</param>
    /// <returns>Indicates success or failure.</returns>
    Result UpdateInteractorZ(ulong interactorId, float z);

    /// <summary>
    /// Remove an interactor.
    /// To remove all interactors, use ClearInteractors()
    /// </summary>
    /// <param name="interactorId">The interactor Id.</param>
    /// <returns>Indicates success or failure.</returns>
    Result RemoveInteractor(ulong interactorId);

    /// <summary>
    /// Remove all interactors.
    /// This will also clear the list of available side biases.
    /// </summary>
    /// <returns>Indicates success or failure.</returns>
    Result ClearInteractors();

    /// <summary>
    /// Update the list of weight distributions an interactor is associated with
    /// </summary>
    /// <param name="interactorId">The interactor Id.</param>
    /// <param name="weightDistributionTypes">The wight distribution ids (uint64 in C interface) to associate with the interactor</param>
    /// <returns>Indicates success or failure.</returns>
    Result UpdateInteractorStandardWeightDistributionTypes(ulong interactorId, WeightDistributionType weightDistributionTypes);

    /// <summary>
    /// Add or update custom weight distribution
    /// </summary>
    /// <param name="weightDistributionId">weight distribution id</param>
    /// <param name="isWeightDistribution">True if the distribution represents a weight distribution, false if the distribution represents gaze position list</param>
    /// <param name="isStencilMap">true if stencil map, false if texture map</param>
    /// <param name="bitmapColumns">number of bitmaps columns</param>
    /// <param name="bitmapRows">number of bitmap rows</param>
    /// <param name="bitmap">A buffer with (bitmapColumns * bitmapRows) bytes</param>
    Result AddOrUpdateCustomWeightDistributionBitmap(ulong weightDistributionId, bool isWeightDistribution, bool isStencilMap, int bitmapColumns, int bitmapRows, byte[] bitmap);

    /// <summary>
    /// Remove custom weight distribution
    /// </summary>
    /// <param name="weightDistributionId">weight distribution id</param>
    Result RemoveCustomWeightDistributionBitmap(ulong weightDistributionId);

    /// <summary>
    /// Add or update a weight distribution binding to an interactor
    /// </summary>
    /// <param name="interactorId">interactor id</param>
    /// <param name="weightDistributionId">weight distribution id</param>
    Result AddOrUpdateBindingToCustomWeightDistribution(ulong interactorId, ulong weightDistributionId);

    /// <summary>
    /// Remove a weight distribution binding to an interactor
    /// </summary>
    /// <param name="interactorId">interactor id</param>
    /// <param name="weightDistributionId">weight distribution id</param>
    Result RemoveBindingToCustomWeightDistribution(ulong interactorId, ulong weightDistributionId);

    // Gaze Focus Stream
    /// <summary>
    /// Event for gaze focus changes.
    /// </summary>
    event GazeFocusCallback GazeFocusEvent;

    // Gaze Point Data Stream
    /// <summary>
    /// Event for gaze point changes.
    /// </summary>
    event GazePointDataCallback GazePointDataEvent;

    // Gaze Origin Data Stream
    /// <summary>
    /// Event for gaze origin changes.
    /// </summary>
    event GazeOriginDataCallback GazeOriginDataEvent;

    // Presence Data Stream
    /// <summary>
    /// Event for presence changes.
    /// </summary>
    event PresenceDataCallback PresenceDataEvent;

    // Head Pose Data Stream
    /// <summary>
    /// Event for head pose changes.
    /// </summary>
    event HeadPoseDataCallback HeadPoseDataEvent;

    // Responsive Gaze Point Data Stream
    /// <summary>
    /// Event for responsive gaze point changes.
    /// </summary>
    event ResponsiveGazePointDataCallback ResponsiveGazePointDataEvent;

    /// <summary>
    /// Get availability for a specific type of DataStream.
    /// </summary>
    /// <param name="streamType">data stream whose capability is to be queried</param>
    /// <param name="capability">capability of the passed in data stream</param>
    /// <returns>Indicates success or failure.</returns>
    Result GetDataStreamCapability(StreamType streamType, out Capability capability);

    /// <summary>
    /// Event for Data Stream Capabilities Changed
    /// </summary>
    event DataStreamCapabilitiesChangedCallback DataStreamCapabilitiesChangedEvent;

    // Updates
    /// <summary>
    /// Blocking API function that collects powerline frequency
    /// information and gaze data / presence data / head pose data from the eye tracker in batches.
    /// Notifies any registered callbacks with those datapoints unless stream updates were disabled at creation.
    /// Also updates and responds to the host's interactors according to the current gaze data if interaction update was not disabled.
    /// Blocks for eye tracker rate or <paramref name="connectionIntervalMs">connectionIntervalMs</paramref> period.
    /// </summary>
    /// <param name="connectionIntervalMs">number of milliseconds to sleep if no eye tracker is connected</param>
    /// <returns>Indicates success or failure</returns>
    /// <remarks>
    /// Failures will occur if the library cannot regain an eye tracking connection,
    /// but the stream capabilities update callback should always be notified if
    /// it is enabled.
    /// </remarks>
    Result WaitAndUpdate(ulong connectionIntervalMs = 1000);

    /// <summary>
    /// Function to wait for device connection until timeout.
    /// </summary>
    /// <returns>Indicates success or failure.</returns>
    Result WaitForDeviceConnection();

    /// <summary>
    /// Non-blocking API function that attempts to retrieve gaze data and interaction lib internal material (such as powerline frequency)
    /// from the eye tracker <b>without internal loop logic</b>.
    /// If the update succeeds it will notify any registered callbacks with those datapoints unless stream updates were disabled at creation.
    /// Also updates and responds to the host's interactors according to the current gaze data if interaction update was not disabled.
    /// </summary>
    /// <returns>Indicates success or failure</returns>
    /// <remarks>
    /// Failures will occur if the library cannot regain an eye tracking connection,
    /// but the stream capabilities update callback should always be notified if
    /// it is enabled.
    /// </remarks>
    Result Update();

    /// <summary>
    /// Function to wait for device data available until timeout.
    /// </summary>
    /// <returns>Indicates success or failure.</returns>
    Result WaitForDeviceDataAvailable();

    /// <summary>
    /// Attempts to retrieve gaze data and interaction lib internal material (such as powerline frequency)
    /// from the eye tracker and updates output data if copies are available and receiving callback of any data typeis set
    /// or stream capability update callback is set and output itself was not disabled.
    /// This function is part of the update() function that is called in sequence: WaitForDeviceDataAvailable() -> UpdateStreamingDataOutput() -> UpdateInteraction(),
    /// where each function can be called independently, while still calling WaitAndUpdate() or Update() works as before.
    /// CAUTION: this function is to be used along with WaitForDeviceDataAvailable() function.
    /// </summary>
    /// <returns>result of the operation</returns>
    Result UpdateStreamingDataOutput();

    /// <summary>
    /// Attempts to retrieve gaze data and interaction lib internal material (such as powerline frequency)
    /// from the eye tracker and updates output data if copies are available, and update / respond to host's interactors
    /// with gaze data if command functionality is set.
    /// This function is part of the Update() function that is called in sequence: WaitForDeviceDataAvailable() -> UpdateStreamingDataOutput() -> UpdateInteraction(),
    /// where each function can be called independently, while still calling WaitAndUpdate() or Update() works as before.
    /// CAUTION: this function is to be used along with WaitForDeviceDataAvailable() function.
    /// </summary>
    /// <returns>Indicates success or failure</returns>
    Result UpdateInteraction();
  }
}
