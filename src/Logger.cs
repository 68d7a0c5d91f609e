namespace Tobii.InteractionLib
{
  using System;
  using System.Runtime.InteropServices;

  /// <summary>
  /// Callback for receiving log messages.
  /// </summary>
  /// <param name="level">Logging level of the provided message.</param>
  /// <param name="text">Logging message.</param>
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
  public delegate void LoggerCallback(LoggingLevel level, [MarshalAs(UnmanagedType.LPStr)] string text);

  /// <summary>
  /// Logger callback.
  /// </summary>
  /// <param name="level">Logging level.</param>
  /// <param name="text">The logging message.</param>
  /// <param name="context">The context that was registered in the <see cref="Logger"/> struct.</param>
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
  public delegate void StaticLoggerCallback(LoggingLevel level, [MarshalAs(UnmanagedType.LPStr)] string text, IntPtr context);

  /// <summary>
  /// Logger struct for simple logging. Set callback and severity level.
  /// </summary>
  public struct Logger
  {
    /// <summary>
    /// The callback.
    /// </summary>
    public StaticLoggerCallback callback;

    /// <summary>
    /// The logging level.
    /// </summary>
    public LoggingLevel level;

    /// <summary>
    /// The context provided to the <see cref="StaticLoggerCallback"/>.
    /// </summary>
    public IntPtr context;
  }
}
