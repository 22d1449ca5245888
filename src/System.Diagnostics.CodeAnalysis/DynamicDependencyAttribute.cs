namespace System.Diagnostics.CodeAnalysis
{
    /// <summary>
    /// The trimming attribute that the F# compiler embeds on record constructors when the target
    /// framework (here net48) has no public one; it only marks members and does nothing at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Field | AttributeTargets.Method, AllowMultiple = true, Inherited = false)]
    internal sealed class DynamicDependencyAttribute : Attribute
    {
        internal DynamicallyAccessedMemberTypes MemberTypes;
        internal Type Type;

        public DynamicDependencyAttribute(DynamicallyAccessedMemberTypes memberTypes, Type type)
        {
            MemberTypes = memberTypes;
            Type = type;
        }
    }

    [Flags]
    internal enum DynamicallyAccessedMemberTypes
    {
        PublicFields = 0x20,
        NonPublicFields = 0x40,
        PublicProperties = 0x200,
        NonPublicProperties = 0x400
    }
}
