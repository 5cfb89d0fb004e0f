using System;

/// <summary>
/// Preserved For AOT Puprose. Must add code when use il2cpp
/// </summary>
public sealed class MonoPInvokeCallbackAttribute : Attribute
{
    /// <summary>
    /// The type argument is accepted only so the attribute compiles where applied; it is not
    /// stored.
    /// </summary>
    public MonoPInvokeCallbackAttribute(Type type)
    {
    }
}
