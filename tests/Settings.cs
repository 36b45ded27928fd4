using Xunit;

// The engine is one global scene, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
