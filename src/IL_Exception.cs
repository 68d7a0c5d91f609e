namespace Tobii.InteractionLib
{
  using System;

  /// <summary>
  /// Thrown when a native call that must succeed returns a failed <see cref="Result"/>.
  /// </summary>
  public class IL_Exception : Exception
  {
    /// <summary>
    /// Creates the exception for a failed result.
    /// </summary>
    /// <param name="result">The result that the native call returned.</param>
    public IL_Exception(Result result)
        : base("Interaction lib call failed: " + result)
    {
    }
  }
}
