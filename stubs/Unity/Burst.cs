// Stand-in for Unity's Unity.Burst: nothing is compiled, so [BurstDiscard] code runs and the
// compiler options report Burst as off.
using System;

namespace Unity.Burst
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Assembly)]
    public class BurstCompileAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public class BurstDiscardAttribute : Attribute { }

    public class BurstCompilerOptions
    {
        public bool IsEnabled => false;
        public bool EnableBurstCompilation => false;
        public bool EnableBurstCompileSynchronously => false;
    }

    public static class BurstCompiler
    {
        public static readonly BurstCompilerOptions Options = new BurstCompilerOptions();
    }
}
