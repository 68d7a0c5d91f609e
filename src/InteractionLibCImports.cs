namespace Tobii.InteractionLib
{
  using System;
  using System.Runtime.InteropServices;

  /// <summary>
  /// The P/Invoke layer: one method for each call InteractionLibImpl makes, each calling a cdecl
  /// function of the native interaction library.
  /// </summary>
  internal class InteractionLibCImports
  {
    private const string LibraryName = "interaction_lib";

    /// <summary>
    /// Subscription slots of the native subscribe calls beside the StreamType values.
    /// </summary>
    private const int GazeFocusSlot = 5;
    private const int DataStreamCapabilitiesChangedSlot = 6;

    /// <summary>
    /// Creates a native object without a logger or adapter.
    /// </summary>
    public Result CreateInteractionLib(out IntPtr interactionLib, FieldOfUse fieldOfUse)
    {
      return il_create(out interactionLib, fieldOfUse, IntPtr.Zero, IntPtr.Zero);
    }

    /// <summary>
    /// Creates a native object that logs to the callback.
    /// </summary>
    public Result CreateInteractionLib(out IntPtr interactionLib, FieldOfUse fieldOfUse, StaticLoggerCallback callback, LoggingLevel level, IntPtr context)
    {
      return CreateInteractionLib(out interactionLib, fieldOfUse, callback, level, context, IntPtr.Zero);
    }

    /// <summary>
    /// Creates a native object with an adapter function table.
    /// </summary>
    public Result CreateInteractionLib(out IntPtr interactionLib, FieldOfUse fieldOfUse, IntPtr adapterFunctions)
    {
      return il_create(out interactionLib, fieldOfUse, IntPtr.Zero, adapterFunctions);
    }

    /// <summary>
    /// Creates a native object that logs to the callback, with an adapter function table.
    /// </summary>
    public Result CreateInteractionLib(out IntPtr interactionLib, FieldOfUse fieldOfUse, StaticLoggerCallback callback, LoggingLevel level, IntPtr context, IntPtr adapterFunctions)
    {
      var logger = new Logger { callback = callback, level = level, context = context };
      return il_create(out interactionLib, fieldOfUse, ref logger, adapterFunctions);
    }

    /// <summary>
    /// Destroys a native object; a zero one is ignored.
    /// </summary>
    public void DestroyInteractionLib(IntPtr interactionLib)
    {
      il_destroy(interactionLib);
    }

    /// <summary>
    /// Sets or, with zero, removes the adapter function table.
    /// </summary>
    public Result SetAdapter(IntPtr interactionLib, IntPtr adapterFunctions)
    {
      return il_set_adapter(interactionLib, adapterFunctions);
    }

    /// <summary>
    /// Adds or updates a display area.
    /// </summary>
    public Result CoordinateTransformAddOrUpdateDisplayArea(IntPtr interactionLib, float widthUserUnits, float heightUserUnits, float widthVirtualUnits, float heightVirtualUnits, float xOriginVirtualUnits, float yOriginVirtualUnits, string virtualDisplayAreaId)
    {
      return il_add_or_update_display_area(interactionLib, widthUserUnits, heightUserUnits, widthVirtualUnits, heightVirtualUnits, xOriginVirtualUnits, yOriginVirtualUnits, virtualDisplayAreaId);
    }

    /// <summary>
    /// Sets the origin offset.
    /// </summary>
    public Result CoordinateTransformSetOriginOffset(IntPtr interactionLib, float xOriginOffsetVirtualUnits, float yOriginOffsetVirtualUnits)
    {
      return il_set_origin_offset(interactionLib, xOriginOffsetVirtualUnits, yOriginOffsetVirtualUnits);
    }

    /// <summary>
    /// Sets the display density.
    /// </summary>
    public Result CoordinateTransformSetDisplayDensity(IntPtr interactionLib, float xUnitsPerMm, float yUnitsPerMm)
    {
      return il_set_display_density(interactionLib, xUnitsPerMm, yUnitsPerMm);
    }

    /// <summary>
    /// Opens an interactor transaction.
    /// </summary>
    public Result BeginInteractorUpdates(IntPtr interactionLib)
    {
      return il_begin_interactor_updates(interactionLib);
    }

    /// <summary>
    /// Commits the interactor transaction.
    /// </summary>
    public Result CommitInteractorUpdates(IntPtr interactionLib)
    {
      return il_commit_interactor_updates(interactionLib);
    }

    /// <summary>
    /// Adds or updates an interactor.
    /// </summary>
    public Result AddOrUpdateInteractor(IntPtr interactionLib, ulong interactorId, Rectangle bounds, float z)
    {
      return il_add_or_update_interactor(interactionLib, interactorId, bounds, z);
    }

    /// <summary>
    /// Updates an interactor's bounds.
    /// </summary>
    public Result UpdateInteractorBounds(IntPtr interactionLib, ulong interactorId, Rectangle bounds)
    {
      return il_update_interactor_bounds(interactionLib, interactorId, bounds);
    }

    /// <summary>
    /// Updates an interactor's z.
    /// </summary>
    public Result UpdateInteractorZ(IntPtr interactionLib, ulong interactorId, float z)
    {
      return il_update_interactor_z(interactionLib, interactorId, z);
    }

    /// <summary>
    /// Removes an interactor.
    /// </summary>
    public Result RemoveInteractor(IntPtr interactionLib, ulong interactorId)
    {
      return il_remove_interactor(interactionLib, interactorId);
    }

    /// <summary>
    /// Removes all interactors.
    /// </summary>
    public Result ClearInteractors(IntPtr interactionLib)
    {
      return il_clear_interactors(interactionLib);
    }

    /// <summary>
    /// Sets an interactor's standard weight distribution types, crossing as a uint64.
    /// </summary>
    public Result UpdateInteractorStandardWeightDistributionTypes(IntPtr interactionLib, ulong interactorId, WeightDistributionType weightDistributionTypes)
    {
      return il_update_interactor_weight_distribution_types(interactionLib, interactorId, (ulong)weightDistributionTypes);
    }

    /// <summary>
    /// Adds or updates a custom weight distribution; the bitmap is its first byte.
    /// </summary>
    public Result AddOrUpdateCustomWeightDistributionBitmap(IntPtr interactionLib, ulong weightDistributionId, bool isWeightDistribution, bool isStencilMap, int bitmapColumns, int bitmapRows, ref byte bitmap)
    {
      return il_add_or_update_custom_weight_distribution(interactionLib, weightDistributionId, isWeightDistribution, isStencilMap, bitmapColumns, bitmapRows, ref bitmap);
    }

    /// <summary>
    /// Removes a custom weight distribution.
    /// </summary>
    public Result RemoveCustomWeightDistributionBitmap(IntPtr interactionLib, ulong weightDistributionId)
    {
      return il_remove_custom_weight_distribution(interactionLib, weightDistributionId);
    }

    /// <summary>
    /// Binds an interactor to a custom weight distribution.
    /// </summary>
    public Result AddOrUpdateBindingToCustomWeightDistribution(IntPtr interactionLib, ulong interactorId, ulong weightDistributionId)
    {
      return il_add_or_update_binding(interactionLib, interactorId, weightDistributionId);
    }

    /// <summary>
    /// Removes an interactor's binding to a custom weight distribution.
    /// </summary>
    public Result RemoveBindingToCustomWeightDistribution(IntPtr interactionLib, ulong interactorId, ulong weightDistributionId)
    {
      return il_remove_binding(interactionLib, interactorId, weightDistributionId);
    }

    /// <summary>
    /// Subscribes to gaze focus events.
    /// </summary>
    public Result SubscribeGazeFocusEvents(IntPtr interactionLib, StaticGazeFocusCallback callback, IntPtr context)
    {
      return il_subscribe(interactionLib, GazeFocusSlot, callback, context);
    }

    /// <summary>
    /// Unsubscribes from gaze focus events.
    /// </summary>
    public Result UnsubscribeGazeFocusEvents(IntPtr interactionLib)
    {
      return il_unsubscribe(interactionLib, GazeFocusSlot);
    }

    /// <summary>
    /// Subscribes to the gaze point stream.
    /// </summary>
    public Result SubscribeGazePointData(IntPtr interactionLib, StaticGazePointDataCallback callback, IntPtr context)
    {
      return il_subscribe(interactionLib, (int)StreamType.GazePointData, callback, context);
    }

    /// <summary>
    /// Unsubscribes from the gaze point stream.
    /// </summary>
    public Result UnsubscribeGazePointData(IntPtr interactionLib)
    {
      return il_unsubscribe(interactionLib, (int)StreamType.GazePointData);
    }

    /// <summary>
    /// Subscribes to the gaze origin stream.
    /// </summary>
    public Result SubscribeGazeOriginData(IntPtr interactionLib, StaticGazeOriginDataCallback callback, IntPtr context)
    {
      return il_subscribe(interactionLib, (int)StreamType.GazeOriginData, callback, context);
    }

    /// <summary>
    /// Unsubscribes from the gaze origin stream.
    /// </summary>
    public Result UnsubscribeGazeOriginData(IntPtr interactionLib)
    {
      return il_unsubscribe(interactionLib, (int)StreamType.GazeOriginData);
    }

    /// <summary>
    /// Subscribes to the presence stream.
    /// </summary>
    public Result SubscribePresenceData(IntPtr interactionLib, StaticPresenceDataCallback callback, IntPtr context)
    {
      return il_subscribe(interactionLib, (int)StreamType.PresenceData, callback, context);
    }

    /// <summary>
    /// Unsubscribes from the presence stream.
    /// </summary>
    public Result UnsubscribePresenceData(IntPtr interactionLib)
    {
      return il_unsubscribe(interactionLib, (int)StreamType.PresenceData);
    }

    /// <summary>
    /// Subscribes to the head pose stream.
    /// </summary>
    public Result SubscribeHeadPoseData(IntPtr interactionLib, StaticHeadPoseDataCallback callback, IntPtr context)
    {
      return il_subscribe(interactionLib, (int)StreamType.HeadPoseData, callback, context);
    }

    /// <summary>
    /// Unsubscribes from the head pose stream.
    /// </summary>
    public Result UnsubscribeHeadPoseData(IntPtr interactionLib)
    {
      return il_unsubscribe(interactionLib, (int)StreamType.HeadPoseData);
    }

    /// <summary>
    /// Subscribes to the responsive gaze point stream.
    /// </summary>
    public Result SubscribeResponsiveGazePointData(IntPtr interactionLib, StaticResponsiveGazePointDataCallback callback, IntPtr context)
    {
      return il_subscribe(interactionLib, (int)StreamType.ResponsiveGazePointData, callback, context);
    }

    /// <summary>
    /// Unsubscribes from the responsive gaze point stream.
    /// </summary>
    public Result UnsubscribeResponsiveGazePointData(IntPtr interactionLib)
    {
      return il_unsubscribe(interactionLib, (int)StreamType.ResponsiveGazePointData);
    }

    /// <summary>
    /// Subscribes to data stream capability changes.
    /// </summary>
    public Result SubscribeDataStreamCapabilitiesChanged(IntPtr interactionLib, StaticDataStreamCapabilitiesChangedCallback callback, IntPtr context)
    {
      return il_subscribe(interactionLib, DataStreamCapabilitiesChangedSlot, callback, context);
    }

    /// <summary>
    /// Unsubscribes from data stream capability changes.
    /// </summary>
    public Result UnsubscribeDataStreamCapabilitiesChanged(IntPtr interactionLib)
    {
      return il_unsubscribe(interactionLib, DataStreamCapabilitiesChangedSlot);
    }

    /// <summary>
    /// Gets a data stream's capability.
    /// </summary>
    public Result GetDataStreamCapability(IntPtr interactionLib, StreamType streamType, out Capability capability)
    {
      return il_get_data_stream_capability(interactionLib, streamType, out capability);
    }

    /// <summary>
    /// Updates, sleeping connectionIntervalMs when no eye tracker is connected.
    /// </summary>
    public Result WaitAndUpdate(IntPtr interactionLib, ulong connectionIntervalMs)
    {
      return il_wait_and_update(interactionLib, connectionIntervalMs);
    }

    /// <summary>
    /// Waits for an eye tracker to connect.
    /// </summary>
    public Result WaitForDeviceConnection(IntPtr interactionLib)
    {
      return il_wait_for_device_connection(interactionLib);
    }

    /// <summary>
    /// Updates without waiting.
    /// </summary>
    public Result Update(IntPtr interactionLib)
    {
      return il_update(interactionLib);
    }

    /// <summary>
    /// Reads the next frame of eye tracker data.
    /// </summary>
    public Result WaitForDeviceDataAvailable(IntPtr interactionLib)
    {
      return il_wait_for_device_data_available(interactionLib);
    }

    /// <summary>
    /// Hands the current frame to the stream subscribers.
    /// </summary>
    public Result UpdateStreamingDataOutput(IntPtr interactionLib)
    {
      return il_update_streaming_data_output(interactionLib);
    }

    /// <summary>
    /// Updates the gaze focus from the current frame.
    /// </summary>
    public Result UpdateInteraction(IntPtr interactionLib)
    {
      return il_update_interaction(interactionLib);
    }

    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern Result il_create(out IntPtr interactionLib, FieldOfUse fieldOfUse, IntPtr logger, IntPtr adapterFunctions);

    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern Result il_create(out IntPtr interactionLib, FieldOfUse fieldOfUse, ref Logger logger, IntPtr adapterFunctions);

    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern void il_destroy(IntPtr interactionLib);

    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern Result il_set_adapter(IntPtr interactionLib, IntPtr adapterFunctions);

    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern Result il_add_or_update_display_area(IntPtr interactionLib, float widthUserUnits, float heightUserUnits, float widthVirtualUnits, float heightVirtualUnits, float xOriginVirtualUnits, float yOriginVirtualUnits, [MarshalAs(UnmanagedType.LPStr)] string virtualDisplayAreaId);

    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern Result il_set_origin_offset(IntPtr interactionLib, float xOriginOffsetVirtualUnits, float yOriginOffsetVirtualUnits);

    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern Result il_set_display_density(IntPtr interactionLib, float xUnitsPerMm, float yUnitsPerMm);

    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern Result il_begin_interactor_updates(IntPtr interactionLib);

    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern Result il_commit_interactor_updates(IntPtr interactionLib);

    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern Result il_add_or_update_interactor(IntPtr interactionLib, ulong interactorId, Rectangle bounds, float z);

    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern Result il_update_interactor_bounds(IntPtr interactionLib, ulong interactorId, Rectangle bounds);

    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern Result il_update_interactor_z(IntPtr interactionLib, ulong interactorId, float z);

    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern Result il_remove_interactor(IntPtr interactionLib, ulong interactorId);

    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern Result il_clear_interactors(IntPtr interactionLib);

    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern Result il_update_interactor_weight_distribution_types(IntPtr interactionLib, ulong interactorId, ulong weightDistributionTypes);

    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern Result il_add_or_update_custom_weight_distribution(IntPtr interactionLib, ulong weightDistributionId, [MarshalAs(UnmanagedType.U1)] bool isWeightDistribution, [MarshalAs(UnmanagedType.U1)] bool isStencilMap, int bitmapColumns, int bitmapRows, ref byte bitmap);

    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern Result il_remove_custom_weight_distribution(IntPtr interactionLib, ulong weightDistributionId);

    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern Result il_add_or_update_binding(IntPtr interactionLib, ulong interactorId, ulong weightDistributionId);

    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern Result il_remove_binding(IntPtr interactionLib, ulong interactorId, ulong weightDistributionId);

    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern Result il_subscribe(IntPtr interactionLib, int slot, StaticGazeFocusCallback callback, IntPtr context);

    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern Result il_subscribe(IntPtr interactionLib, int slot, StaticGazePointDataCallback callback, IntPtr context);

    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern Result il_subscribe(IntPtr interactionLib, int slot, StaticGazeOriginDataCallback callback, IntPtr context);

    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern Result il_subscribe(IntPtr interactionLib, int slot, StaticPresenceDataCallback callback, IntPtr context);

    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern Result il_subscribe(IntPtr interactionLib, int slot, StaticHeadPoseDataCallback callback, IntPtr context);

    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern Result il_subscribe(IntPtr interactionLib, int slot, StaticResponsiveGazePointDataCallback callback, IntPtr context);

    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern Result il_subscribe(IntPtr interactionLib, int slot, StaticDataStreamCapabilitiesChangedCallback callback, IntPtr context);

    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern Result il_unsubscribe(IntPtr interactionLib, int slot);

    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern Result il_get_data_stream_capability(IntPtr interactionLib, StreamType streamType, out Capability capability);

    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern Result il_wait_and_update(IntPtr interactionLib, ulong connectionIntervalMs);

    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern Result il_wait_for_device_connection(IntPtr interactionLib);

    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern Result il_update(IntPtr interactionLib);

    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern Result il_wait_for_device_data_available(IntPtr interactionLib);

    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern Result il_update_streaming_data_output(IntPtr interactionLib);

    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    private static extern Result il_update_interaction(IntPtr interactionLib);
  }
}
