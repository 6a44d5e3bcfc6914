/*
 * Declares a marker attribute whose constructor ignores its type argument.
 */
using System;

public sealed class MonoPInvokeCallbackAttribute : Attribute
{
    public MonoPInvokeCallbackAttribute(Type type) {
    }
}
