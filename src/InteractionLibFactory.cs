namespace Tobii.InteractionLib
{
  using System;

  /// <summary>
  /// Creates interaction lib instances; the library's public start.
  /// </summary>
  public static class InteractionLibFactory
  {
    /// <summary>
    /// Creates an interaction lib for a field of use.
    /// </summary>
    /// <param name="fieldOfUse">What the resulting data may be used for.</param>
    /// <returns>The new interaction lib.</returns>
    /// <exception cref="IL_Exception">The native library refused to create it.</exception>
    public static IInteractionLib CreateInteractionLib(FieldOfUse fieldOfUse)
    {
      return new InteractionLibImpl(fieldOfUse);
    }

    /// <summary>
    /// Creates an interaction lib that logs each message at or above a level.
    /// </summary>
    /// <param name="fieldOfUse">What the resulting data may be used for.</param>
    /// <param name="logger">Receives the log messages.</param>
    /// <param name="level">The most detailed level that is logged.</param>
    /// <returns>The new interaction lib.</returns>
    /// <exception cref="IL_Exception">The native library refused to create it.</exception>
    public static IInteractionLib CreateInteractionLib(FieldOfUse fieldOfUse, LoggerCallback logger, LoggingLevel level)
    {
      return new InteractionLibImpl(fieldOfUse, logger, level);
    }

    /// <summary>
    /// Creates an interaction lib with an adapter function table.
    /// </summary>
    /// <param name="fieldOfUse">What the resulting data may be used for.</param>
    /// <param name="adapterFunctions">The adapter function table, as for <see cref="IInteractionLib.SetAdapter"/>.</param>
    /// <returns>The new interaction lib.</returns>
    /// <exception cref="IL_Exception">The native library refused to create it.</exception>
    public static IInteractionLib CreateInteractionLib(FieldOfUse fieldOfUse, IntPtr adapterFunctions)
    {
      return new InteractionLibImpl(fieldOfUse, adapterFunctions);
    }

    /// <summary>
    /// Creates an interaction lib that logs, with an adapter function table.
    /// </summary>
    /// <param name="fieldOfUse">What the resulting data may be used for.</param>
    /// <param name="logger">Receives the log messages.</param>
    /// <param name="level">The most detailed level that is logged.</param>
    /// <param name="adapterFunctions">The adapter function table, as for <see cref="IInteractionLib.SetAdapter"/>.</param>
    /// <returns>The new interaction lib.</returns>
    /// <exception cref="IL_Exception">The native library refused to create it.</exception>
    public static IInteractionLib CreateInteractionLib(FieldOfUse fieldOfUse, LoggerCallback logger, LoggingLevel level, IntPtr adapterFunctions)
    {
      return new InteractionLibImpl(fieldOfUse, logger, level, adapterFunctions);
    }
  }
}
