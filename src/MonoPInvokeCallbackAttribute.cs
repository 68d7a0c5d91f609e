namespace Tobii.InteractionLib
{
  using System;

  /// <summary>
  /// Marks a static method that native code calls back, so that Mono's ahead-of-time compiler
  /// emits a native entry point for it. It has no behaviour of its own.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method)]
  internal sealed class MonoPInvokeCallbackAttribute : Attribute
  {
    /// <summary>
    /// Marks a callback of the given delegate type.
    /// </summary>
    /// <param name="type">The delegate type of the callback.</param>
    public MonoPInvokeCallbackAttribute(Type type)
    {
    }
  }
}
