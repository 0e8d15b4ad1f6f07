// Stand-in for SRDebugger's SROptions (SRDebugger is not here): the option attributes the game puts on its debug methods.
using System;

public partial class SROptions
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public sealed class SortAttribute : Attribute
    {
        public SortAttribute(int priority)
        {
            Priority = priority;
        }

        public int Priority { get; }
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public sealed class DisplayNameAttribute : Attribute
    {
        public DisplayNameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
