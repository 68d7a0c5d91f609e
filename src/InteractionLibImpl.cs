/*
 * Wraps a native interaction library object behind the IInteractionLib interface. Each constructor
 * creates the native object through InteractionLibCImports, and almost every method passes
 * _interaction_lib_obj and its own arguments to native code and returns the native Result. Native
 * callbacks reach an instance through one shared set of static delegates: the instance is
 * recovered from a GCHandle whose IntPtr is passed as the callback context, and
 * EnsureHandleIsAllocated creates that handle the first time it is needed. Each public event keeps
 * its handlers in a private event, subscribes natively when a handler is added and unsubscribes
 * when the last one is removed, all under _eventLock. Dispose destroys the native object and frees
 * the GCHandle.
 */
namespace Tobii.InteractionLib
{
  using System;
  using System.Runtime.InteropServices;
  using System.Linq;
  using System.Collections.Concurrent;

  internal class InteractionLibImpl : IInteractionLib, IDisposable
  {
    /// <summary>
    /// Serialises every event add and remove, so a change to a handler list and the matching native
    /// subscribe or unsubscribe call happen together; all seven events share this one lock.
    /// </summary>
    private readonly object _eventLock = new object();

    private InteractionLibCImports _intlibCImports;
    /// <summary>
    /// IntPtr form of a Normal GCHandle to this instance. It stays IntPtr.Zero until
    /// EnsureHandleIsAllocated runs, and it is the context that every static callback receives back
    /// from native code.
    /// </summary>
    private IntPtr _instanceHandle = IntPtr.Zero;
    /// <summary>
    /// Native library object filled in by CreateInteractionLib; it is the first argument of every
    /// forwarded call and is destroyed in Dispose.
    /// </summary>
    private IntPtr _interaction_lib_obj;
    /// <summary>
    /// Set only by the logging constructors; OnLogMessage invokes it, and while it is null log
    /// messages are dropped.
    /// </summary>
    private LoggerCallback _logger;

    /// <summary>
    /// These fields are static so the delegates stay referenced, and cannot be collected, while
    /// native code holds function pointers to them. They are created once, so every instance
    /// shares them and no instance's native side is left with a pointer to a collected delegate.
    /// </summary>
    private static readonly StaticGazeFocusCallback _gazeFocusCallback = OnGazeFocus;
    private static readonly StaticGazePointDataCallback _gazePointDataCallback = OnGazePointData;
    private static readonly StaticGazeOriginDataCallback _gazeOriginDataCallback = OnGazeOriginData;
    private static readonly StaticPresenceDataCallback _presenceDataCallback = OnPresenceData;
    private static readonly StaticHeadPoseDataCallback _headPoseDataCallback = OnHeadPoseData;
    private static readonly StaticResponsiveGazePointDataCallback _responsiveGazePointDataCallback = OnResponsiveGazePointData;
    private static readonly StaticDataStreamCapabilitiesChangedCallback _dataStreamCapabilitiesChangedCallback = OnDataStreamCapabilitiesChanged;
    private static readonly StaticLoggerCallback _loggerCallback = OnLogMessage;

    /// <summary>
    /// Holds the copied bitmap for each custom weight distribution id, keeping the array that was
    /// handed to native code referenced until RemoveCustomWeightDistributionBitmap drops it. It is
    /// a ConcurrentDictionary, so concurrent add and remove calls do not corrupt it.
    /// </summary>
    private ConcurrentDictionary<ulong, byte[]> _weightDistributions = new ConcurrentDictionary<ulong, byte[]>();

    /// <summary>
    /// Every public constructor chains here, so the imports wrapper exists before
    /// CreateInteractionLib runs.
    /// </summary>
    private InteractionLibImpl()
    {
      _intlibCImports = new InteractionLibCImports();
    }

    /// <summary>
    /// Creates the native object without a logger or adapter. No GCHandle is allocated here; one is
    /// allocated on the first event subscription.
    /// </summary>
    internal InteractionLibImpl(FieldOfUse fieldOfUse)
        : this()
    {
      var result = _intlibCImports.CreateInteractionLib(out _interaction_lib_obj, fieldOfUse);
      if (result != Result.Ok)
      {
        throw new IL_Exception(result);
      }
    }

    /// <summary>
    /// A failed Result becomes an IL_Exception, so a constructed instance always has a native
    /// object that creation reported as Ok.
    /// </summary>
    internal InteractionLibImpl(FieldOfUse fieldOfUse, LoggerCallback logger, LoggingLevel level)
        : this()
    {
      // The handle must exist before creation because _instanceHandle is the logger
      // context. With IntPtr.Zero, GCHandle.FromIntPtr in OnLogMessage would throw.
      EnsureHandleIsAllocated();

      // Stored before CreateInteractionLib, so any log message delivered through OnLogMessage,
      // even one sent during creation, finds the callback already set.
      _logger = logger;

      // Passes the shared static _loggerCallback rather than the caller's delegate, together with
      // _instanceHandle as context, so OnLogMessage can route messages to this instance's _logger.
      var result = _intlibCImports.CreateInteractionLib(out _interaction_lib_obj, fieldOfUse, _loggerCallback, level, _instanceHandle);
      if (result != Result.Ok)
      {
        // Frees the handle allocated above, which would otherwise root this object forever.
        Dispose();
        throw new IL_Exception(result);
      }
    }

    /// <summary>
    /// Like the plain constructor, but it hands the adapter function table to native creation;
    /// SetAdapter can replace that table later.
    /// </summary>
    internal InteractionLibImpl(FieldOfUse fieldOfUse, IntPtr adapterFunctions)
        : this()
    {
      var result = _intlibCImports.CreateInteractionLib(out _interaction_lib_obj, fieldOfUse, adapterFunctions);
      if (result != Result.Ok)
      {
        throw new IL_Exception(result);
      }
    }

    /// <summary>
    /// Combines the logging and adapter variants and keeps the same order: allocate the handle,
    /// store the logger, create the native object, and dispose on failure.
    /// </summary>
    internal InteractionLibImpl(FieldOfUse fieldOfUse, LoggerCallback logger, LoggingLevel level, IntPtr adapterFunctions)
        : this()
    {
      EnsureHandleIsAllocated();

      _logger = logger;

      var result = _intlibCImports.CreateInteractionLib(out _interaction_lib_obj, fieldOfUse, _loggerCallback, level, _instanceHandle, adapterFunctions);
      if (result != Result.Ok)
      {
        // Frees the handle allocated above, which would otherwise root this object forever.
        Dispose();
        throw new IL_Exception(result);
      }
    }

    /// <summary>
    /// This method and the other forwarding methods below return the native Result unchanged
    /// instead of throwing. Only the constructors and the event add accessors turn a failed Result
    /// into an IL_Exception.
    /// </summary>
    public Result SetAdapter(IntPtr adapterFunctions)
    {
      return _intlibCImports.SetAdapter(_interaction_lib_obj, adapterFunctions);
    }

    public Result CoordinateTransformAddOrUpdateDisplayArea(float widthUserUnits, float heightUserUnits, float widthVirtualUnits = 0.0f, float heightVirtualUnits = 0.0f, float xOriginVirtualUnits = 0.0f, float yOriginVirtualUnits = 0.0f, string virtualDisplayAreaId = "")
    {
      return _intlibCImports.CoordinateTransformAddOrUpdateDisplayArea(_interaction_lib_obj, widthUserUnits, heightUserUnits, widthVirtualUnits, heightVirtualUnits, xOriginVirtualUnits, yOriginVirtualUnits, virtualDisplayAreaId);
    }

    public Result CoordinateTransformSetOriginOffset(float xOriginOffsetVirtualUnits, float yOriginOffsetVirtualUnits)
    {
      return _intlibCImports.CoordinateTransformSetOriginOffset(_interaction_lib_obj, xOriginOffsetVirtualUnits, yOriginOffsetVirtualUnits);
    }

    public Result CoordinateTransformSetDisplayDensity(float xUnitsPerMm, float yUnitsPerMm)
    {
      return _intlibCImports.CoordinateTransformSetDisplayDensity(_interaction_lib_obj, xUnitsPerMm, yUnitsPerMm);
    }

    // Interaction

    public Result BeginInteractorUpdates()
    {
      return _intlibCImports.BeginInteractorUpdates(_interaction_lib_obj);
    }

    public Result CommitInteractorUpdates()
    {
      return _intlibCImports.CommitInteractorUpdates(_interaction_lib_obj);
    }

    public Result AddOrUpdateInteractor(ulong interactorId, Rectangle bounds, float z)
    {
      return _intlibCImports.AddOrUpdateInteractor(_interaction_lib_obj, interactorId, bounds, z);
    }

    public Result UpdateInteractorBounds(ulong interactorId, Rectangle bounds)
    {
      return _intlibCImports.UpdateInteractorBounds(_interaction_lib_obj, interactorId, bounds);
    }

    public Result UpdateInteractorZ(ulong interactorId, float z)
    {
      return _intlibCImports.UpdateInteractorZ(_interaction_lib_obj, interactorId, z);
    }

    public Result RemoveInteractor(ulong interactorId)
    {
      return _intlibCImports.RemoveInteractor(_interaction_lib_obj, interactorId);
    }

    public Result ClearInteractors()
    {
      return _intlibCImports.ClearInteractors(_interaction_lib_obj);
    }

    public Result UpdateInteractorStandardWeightDistributionTypes(ulong interactorId, WeightDistributionType weightDistributionTypes)
    {
      return _intlibCImports.UpdateInteractorStandardWeightDistributionTypes(_interaction_lib_obj, interactorId, weightDistributionTypes);
    }

    public Result AddOrUpdateCustomWeightDistributionBitmap(ulong weightDistributionId, bool isWeightDistribution, bool isStencilMap, int bitmapColumns, int bitmapRows, byte[] bitmap)
    {
      // Copies the caller's array, so later changes to it do not alter the stored bitmap. A null
      // bitmap makes the LINQ ToArray call throw ArgumentNullException before anything is stored.
      var bitmapCopy = bitmap.ToArray();
      // The add branch and the update branch store the same copy, so storedBitmap is bitmapCopy.
      // Any earlier array stored for this id is replaced and is no longer held here.
      var storedBitmap = _weightDistributions.AddOrUpdate(weightDistributionId, bitmapCopy, (_, __) => bitmapCopy);
      // ref storedBitmap[0] passes the address of the first byte. The buffer is meant to hold
      // bitmapColumns * bitmapRows bytes; for example, 4 columns by 3 rows gives 12 bytes. An
      // empty array throws IndexOutOfRangeException here, after the copy has already been stored.
      return _intlibCImports.AddOrUpdateCustomWeightDistributionBitmap(_interaction_lib_obj, weightDistributionId, isWeightDistribution, isStencilMap, bitmapColumns, bitmapRows, ref storedBitmap[0]);
    }

    public Result RemoveCustomWeightDistributionBitmap(ulong weightDistributionId)
    {
      // Native removal runs first, and the managed copy is then dropped regardless of the Result
      // it returns.
      var result = _intlibCImports.RemoveCustomWeightDistributionBitmap(_interaction_lib_obj, weightDistributionId);
      // TryRemove does nothing for an id that was never added.
      _weightDistributions.TryRemove(weightDistributionId, out byte[] _);

      return result;
    }

    public Result AddOrUpdateBindingToCustomWeightDistribution(ulong interactorId, ulong weightDistributionId)
    {
      return _intlibCImports.AddOrUpdateBindingToCustomWeightDistribution(_interaction_lib_obj, interactorId, weightDistributionId);
    }

    public Result RemoveBindingToCustomWeightDistribution(ulong interactorId, ulong weightDistributionId)
    {
      return _intlibCImports.RemoveBindingToCustomWeightDistribution(_interaction_lib_obj, interactorId, weightDistributionId);
    }

    // Gaze Focus Stream

    [MonoPInvokeCallback(typeof(StaticGazeFocusCallback))]
    private static void OnGazeFocus(GazeFocus data, IntPtr context)
    {
      // Recovers the instance from the context handle. The as cast yields null for a target of
      // another type, and the null-conditional calls then make the callback do nothing, just as
      // they do when no handler is attached.
      var impl = GCHandle.FromIntPtr(context).Target as InteractionLibImpl;
      impl?.GazeFocusEventInternal?.Invoke(data);
    }

    /// <summary>
    /// Holds the managed subscribers; the accessors of the public GazeFocusEvent wrap it so that
    /// the native subscription follows this handler list.
    /// </summary>
    private event GazeFocusCallback GazeFocusEventInternal;

    /// <summary>
    /// Event for gaze focus data changes.
    /// </summary>
    public event GazeFocusCallback GazeFocusEvent
    {
      add
      {
        lock (_eventLock)
        {
          // The handler is added before the native subscribe call, so it is already in place if
          // native code calls back immediately. Every add, not only the first, repeats the native
          // subscribe with the same static delegate and context.
          this.GazeFocusEventInternal += value;
          // Creates the context handle on the first subscription to any event, if a logging
          // constructor has not already created it.
          EnsureHandleIsAllocated();
          var result = _intlibCImports.SubscribeGazeFocusEvents(_interaction_lib_obj, _gazeFocusCallback, _instanceHandle);
          if (result != Result.Ok)
          {
            throw new IL_Exception(result);
          }
        }
      }
      remove
      {
        lock (_eventLock)
        {
          this.GazeFocusEventInternal -= value;
          // Unsubscribes natively only when the list becomes empty. Removing a handler that was
          // never added leaves the list unchanged, and if the list is already empty the
          // unsubscribe call is made again.
          if (null == this.GazeFocusEventInternal)
          {
            // We are not listening anymore so let's unsubscribe
            _intlibCImports.UnsubscribeGazeFocusEvents(_interaction_lib_obj);
          }
        }
      }
    }

    // Gaze Point Data Stream

    [MonoPInvokeCallback(typeof(StaticGazePointDataCallback))]
    private static void OnGazePointData(GazePointData data, IntPtr context)
    {
      var impl = GCHandle.FromIntPtr(context).Target as InteractionLibImpl;
      impl?.GazePointDataEventInternal?.Invoke(data);
    }

    /// <summary>
    /// Uses the same add and remove scheme as GazeFocusEvent, with the gaze point subscribe and
    /// unsubscribe pair.
    /// </summary>
    private event GazePointDataCallback GazePointDataEventInternal;

    /// <summary>
    /// Event for gaze point changes.
    /// </summary>
    public event GazePointDataCallback GazePointDataEvent
    {
      add
      {
        lock (_eventLock)
        {
          this.GazePointDataEventInternal += value;
          EnsureHandleIsAllocated();
          var result = _intlibCImports.SubscribeGazePointData(_interaction_lib_obj, _gazePointDataCallback, _instanceHandle);
          if (result != Result.Ok)
          {
            throw new IL_Exception(result);
          }
        }
      }
      remove
      {
        lock (_eventLock)
        {
          this.GazePointDataEventInternal -= value;
          if (null == this.GazePointDataEventInternal)
          {
            // We are not listening anymore so let's unsubscribe
            _intlibCImports.UnsubscribeGazePointData(_interaction_lib_obj);
          }
        }
      }
    }

    // Gaze Origin Data Stream

    [MonoPInvokeCallback(typeof(StaticGazeOriginDataCallback))]
    private static void OnGazeOriginData(GazeOriginData data, IntPtr context)
    {
      var impl = GCHandle.FromIntPtr(context).Target as InteractionLibImpl;
      impl?.GazeOriginDataEventInternal?.Invoke(data);
    }

    /// <summary>
    /// Uses the same add and remove scheme as GazeFocusEvent, with the gaze origin subscribe and
    /// unsubscribe pair.
    /// </summary>
    private event GazeOriginDataCallback GazeOriginDataEventInternal;

    /// <summary>
    /// Event for gaze origin changes.
    /// </summary>
    public event GazeOriginDataCallback GazeOriginDataEvent
    {
      add
      {
        lock (_eventLock)
        {
          this.GazeOriginDataEventInternal += value;
          EnsureHandleIsAllocated();
          var result = _intlibCImports.SubscribeGazeOriginData(_interaction_lib_obj, _gazeOriginDataCallback, _instanceHandle);
          if (result != Result.Ok)
          {
            throw new IL_Exception(result);
          }
        }
      }
      remove
      {
        lock (_eventLock)
        {
          this.GazeOriginDataEventInternal -= value;
          if (null == this.GazeOriginDataEventInternal)
          {
            // We are not listening anymore so let's unsubscribe
            _intlibCImports.UnsubscribeGazeOriginData(_interaction_lib_obj);
          }
        }
      }
    }

    // Presence Data Stream

    [MonoPInvokeCallback(typeof(StaticPresenceDataCallback))]
    private static void OnPresenceData(PresenceData data, IntPtr context)
    {
      var impl = GCHandle.FromIntPtr(context).Target as InteractionLibImpl;
      impl?.PresenceDataEventInternal?.Invoke(data);
    }

    /// <summary>
    /// Uses the same add and remove scheme as GazeFocusEvent, with the presence subscribe and
    /// unsubscribe pair.
    /// </summary>
    private event PresenceDataCallback PresenceDataEventInternal;

    /// <summary>
    /// Event for presence changes.
    /// </summary>
    public event PresenceDataCallback PresenceDataEvent
    {
      add
      {
        lock (_eventLock)
        {
          this.PresenceDataEventInternal += value;
          EnsureHandleIsAllocated();
          var result = _intlibCImports.SubscribePresenceData(_interaction_lib_obj, _presenceDataCallback, _instanceHandle);
          if (result != Result.Ok)
          {
            throw new IL_Exception(result);
          }
        }
      }
      remove
      {
        lock (_eventLock)
        {
          this.PresenceDataEventInternal -= value;
          if (null == this.PresenceDataEventInternal)
          {
            // We are not listening anymore so let's unsubscribe
            _intlibCImports.UnsubscribePresenceData(_interaction_lib_obj);
          }
        }
      }
    }

    // Head Pose Data Stream

    [MonoPInvokeCallback(typeof(StaticHeadPoseDataCallback))]
    private static void OnHeadPoseData(HeadPoseData data, IntPtr context)
    {
      var impl = GCHandle.FromIntPtr(context).Target as InteractionLibImpl;
      impl?.HeadPoseDataEventInternal?.Invoke(data);
    }

    /// <summary>
    /// Uses the same add and remove scheme as GazeFocusEvent, with the head pose subscribe and
    /// unsubscribe pair.
    /// </summary>
    private event HeadPoseDataCallback HeadPoseDataEventInternal;

    /// <summary>
    /// Event for head pose changes.
    /// </summary>
    public event HeadPoseDataCallback HeadPoseDataEvent
    {
      add
      {
        lock (_eventLock)
        {
          this.HeadPoseDataEventInternal += value;
          EnsureHandleIsAllocated();
          var result = _intlibCImports.SubscribeHeadPoseData(_interaction_lib_obj, _headPoseDataCallback, _instanceHandle);
          if (result != Result.Ok)
          {
            throw new IL_Exception(result);
          }
        }
      }
      remove
      {
        lock (_eventLock)
        {
          this.HeadPoseDataEventInternal -= value;
          if (null == this.HeadPoseDataEventInternal)
          {
            // We are not listening anymore so let's unsubscribe
            _intlibCImports.UnsubscribeHeadPoseData(_interaction_lib_obj);
          }
        }
      }
    }

    // Responsive Gaze Point Data Stream

    [MonoPInvokeCallback(typeof(StaticResponsiveGazePointDataCallback))]
    private static void OnResponsiveGazePointData(ResponsiveGazePointData data, IntPtr context)
    {
      var impl = GCHandle.FromIntPtr(context).Target as InteractionLibImpl;
      impl?.ResponsiveGazePointDataEventInternal?.Invoke(data);
    }

    /// <summary>
    /// Uses the same add and remove scheme as GazeFocusEvent, with the responsive gaze point
    /// subscribe and unsubscribe pair.
    /// </summary>
    private event ResponsiveGazePointDataCallback ResponsiveGazePointDataEventInternal;

    /// <summary>
    /// Event for responsive gaze point changes.
    /// </summary>
    public event ResponsiveGazePointDataCallback ResponsiveGazePointDataEvent
    {
      add
      {
        lock (_eventLock)
        {
          this.ResponsiveGazePointDataEventInternal += value;
          EnsureHandleIsAllocated();
          var result = _intlibCImports.SubscribeResponsiveGazePointData(_interaction_lib_obj, _responsiveGazePointDataCallback, _instanceHandle);
          if (result != Result.Ok)
          {
            throw new IL_Exception(result);
          }
        }
      }
      remove
      {
        lock (_eventLock)
        {
          this.ResponsiveGazePointDataEventInternal -= value;
          if (null == this.ResponsiveGazePointDataEventInternal)
          {
            // We are not listening anymore so let's unsubscribe
            _intlibCImports.UnsubscribeResponsiveGazePointData(_interaction_lib_obj);
          }
        }
      }
    }

    /// <summary>
    /// The out parameter is passed straight through, so capability holds whatever value the native
    /// side wrote.
    /// </summary>
    public Result GetDataStreamCapability(StreamType streamType, out Capability capability)
    {
      return _intlibCImports.GetDataStreamCapability(_interaction_lib_obj, streamType, out capability);
    }

    [MonoPInvokeCallback(typeof(StaticDataStreamCapabilitiesChangedCallback))]
    private static void OnDataStreamCapabilitiesChanged(IntPtr context)
    {
      var impl = GCHandle.FromIntPtr(context).Target as InteractionLibImpl;
      // This callback carries no payload; current values for each StreamType come from
      // GetDataStreamCapability.
      impl?.DataStreamCapabilitiesChangedEventInternal?.Invoke();
    }

    /// <summary>
    /// Uses the same add and remove scheme as the data stream events, except that the static
    /// callback takes only the context.
    /// </summary>
    private event DataStreamCapabilitiesChangedCallback DataStreamCapabilitiesChangedEventInternal;

    /// <summary>
    /// Event for Data Stream Capabilities Changed
    /// </summary>
    public event DataStreamCapabilitiesChangedCallback DataStreamCapabilitiesChangedEvent
    {
      add
      {
        lock (_eventLock)
        {
          this.DataStreamCapabilitiesChangedEventInternal += value;
          EnsureHandleIsAllocated();
          var result = _intlibCImports.SubscribeDataStreamCapabilitiesChanged(_interaction_lib_obj, _dataStreamCapabilitiesChangedCallback, _instanceHandle);
          if (result != Result.Ok)
          {
            throw new IL_Exception(result);
          }
        }
      }
      remove
      {
        lock (_eventLock)
        {
          this.DataStreamCapabilitiesChangedEventInternal -= value;
          if (null == this.DataStreamCapabilitiesChangedEventInternal)
          {
            // We are not listening anymore so let's unsubscribe
            _intlibCImports.UnsubscribeDataStreamCapabilitiesChanged(_interaction_lib_obj);
          }
        }
      }
    }

    // Update

    public Result WaitAndUpdate(ulong connectionIntervalMs = 1000)
    {
      // connectionIntervalMs is forwarded unchanged, and its default of 1000 matches the interface
      // default.
      return _intlibCImports.WaitAndUpdate(_interaction_lib_obj, connectionIntervalMs);
    }

    public Result WaitForDeviceConnection()
    {
      return _intlibCImports.WaitForDeviceConnection(_interaction_lib_obj);
    }

    public Result Update()
    {
      return _intlibCImports.Update(_interaction_lib_obj);
    }

    /// <summary>
    /// WaitForDeviceDataAvailable, UpdateStreamingDataOutput and UpdateInteraction each forward one
    /// step of the split update cycle. The caller is responsible for their order, which is not
    /// checked here.
    /// </summary>
    public Result WaitForDeviceDataAvailable()
    {
      return _intlibCImports.WaitForDeviceDataAvailable(_interaction_lib_obj);
    }

    public Result UpdateStreamingDataOutput()
    {
      return _intlibCImports.UpdateStreamingDataOutput(_interaction_lib_obj);
    }

    public Result UpdateInteraction()
    {
      return _intlibCImports.UpdateInteraction(_interaction_lib_obj);
    }

    // Logger

    [MonoPInvokeCallback(typeof(StaticLoggerCallback))]
    private static void OnLogMessage(LoggingLevel level, string text, IntPtr context)
    {
      // Only the logging constructors register this callback, and they allocate the handle before
      // creating the native object, so context refers to this instance. _logger runs on whichever
      // thread native code calls from.
      var impl = GCHandle.FromIntPtr(context).Target as InteractionLibImpl;
      impl?._logger?.Invoke(level, text);
    }


    #region IDisposable Support
    /// <summary>
    /// Set after the first cleanup, so repeated calls to Dispose do nothing; _instanceHandle itself
    /// is never reset to IntPtr.Zero.
    /// </summary>
    private bool _isDisposed = false; // To detect redundant calls

    protected virtual void Dispose(bool disposing)
    {
      if (!_isDisposed)
      {
        // The disposing flag is not consulted, so the explicit Dispose path and the finalizer path
        // destroy the native object in the same way.
        _intlibCImports?.DestroyInteractionLib(_interaction_lib_obj);

        // Frees the handle only if one was allocated, either by a logging constructor or by the
        // first event subscription. Until it is freed, the Normal handle keeps this object
        // reachable, so the finalizer cannot run before then.
        if (_instanceHandle != IntPtr.Zero)
        {
          GCHandle.FromIntPtr(_instanceHandle).Free();
        }

        _isDisposed = true;
      }
    }

    // This code added to correctly implement the disposable pattern.
    ~InteractionLibImpl()
    {
      // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
      Dispose(false);
    }

    public void Dispose()
    {
      // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
      Dispose(true);
      // Cleanup has already been done, so the finalizer is skipped.
      GC.SuppressFinalize(this);
    }
    #endregion

    // Helpers

    private void EnsureHandleIsAllocated()
    {
      // Allocates the handle at most once per instance; later calls reuse the same IntPtr, so
      // every native registration receives the same context.
      if (_instanceHandle == IntPtr.Zero)
      {
        // We need to keep an object instance around since the callbacks only accept static functions.
        GCHandle thisObject = GCHandle.Alloc(this, GCHandleType.Normal);
        // Stored as an IntPtr so it can travel through native code and be turned back into the
        // instance with GCHandle.FromIntPtr in the static callbacks.
        _instanceHandle = GCHandle.ToIntPtr(thisObject);
      }
    }
  }
}
