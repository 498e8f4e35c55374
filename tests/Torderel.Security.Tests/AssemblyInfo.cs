using Xunit;

// The stand-in host keeps process-wide state (the current settings, the user interface thread, the
// plug-ins' static caches), so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
