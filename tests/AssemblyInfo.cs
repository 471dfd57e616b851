using Xunit;

// The platform stand-in keeps static state (container, settings, database), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
