/*
 * Marks a class that unit-test coverage leaves out, with the reason.
 */
using System;

namespace LaunchPad.Common
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property, Inherited = false)]
    public sealed class IgnoreCoverageAttribute : Attribute
    {
        public IgnoreCoverageAttribute(string reason)
        {
            Reason = reason;
        }

        public string Reason { get; private set; }
    }
}
