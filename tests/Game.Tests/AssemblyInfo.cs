using Xunit;

// The engine's object database, process list and the game's globals are process-wide singletons.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
