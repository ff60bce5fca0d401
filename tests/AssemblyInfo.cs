using Xunit;

// The tests share the process's registry, environment and counters, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
