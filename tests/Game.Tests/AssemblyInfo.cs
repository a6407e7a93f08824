using Xunit;

// The game's singletons and the engine's scene are process-wide, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
