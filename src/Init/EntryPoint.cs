using EMC.Api.Base.Interfaces;

namespace EMC.Api.Lib.Init
{
    /// <summary>
    /// Process-wide holder for one reader and writer pair; only the first initialization takes
    /// effect.
    /// </summary>
    public static class EntryPoint
    {
        private static bool IsInit = false;
        private static readonly object locker = new object();

        public static IReader Reader { get; private set; }

        public static IWriter Writer { get; private set; }

        public static void InitIfNeed(IReader reader, IWriter writer)
        {
            // Unlocked fast path; concurrent first callers can both pass it, so the flag is
            // checked again inside the lock and the first one wins.
            if (IsInit)
                return;
            lock (locker)
            {
                if (IsInit)
                    return;
                Reader = reader;
                Writer = writer;
                IsInit = true;
            }
        }
    }
}
