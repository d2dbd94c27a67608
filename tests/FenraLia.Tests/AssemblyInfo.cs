using Xunit;

// The tests share the static RuntimeParameters table, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
