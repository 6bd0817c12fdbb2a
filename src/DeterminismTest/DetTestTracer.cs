/*
 * Prefixes trace messages with a test tag and the current game frame; the checksum variant prints
 * the component's type name and checksum.
 */
using GGECS;

namespace DeterminismTest
{
    public static class DetTestTracer
    {
        public static void Trace(string msg)
        {
            GGUtil.Tracer.Trace($"[DET TEST] {TimeUtil.gameFrame}: {msg}");
        }

        public static void TraceCompChecksum(ECSComponentId compId, uint checksum)
        {
            GGUtil.Tracer.Trace($"[DET TEST] {TimeUtil.gameFrame}: {GGUtil.TypeUtil.GetFriendlyTypeName(compId.type)} {checksum}");
        }
    }
}
